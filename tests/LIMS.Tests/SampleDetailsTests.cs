/*
 * Drives SAMPLE DETAILS through the phone and covers saving a collected sample and Save's checks:
 * missing fields, a bad temperature, a future date, a taken asset name and a duplicate sample. It
 * also covers saving the temperature under a comma-decimal culture and deleting a sample from the
 * Samples list. Each test starts from NewSampleOnJob, which signs in, builds a job through Flow
 * and opens its first sample. Assertions read the screen and the toasts, and pass the screen text
 * as the failure message.
 */
using System;
using Eldavel.Mobile;
using Xunit;

namespace LIMS.Tests
{
    /// <summary>
    /// Issue "sample details": completing a sample on SAMPLE DETAILS, the checks of its Save, and the sample on the
    /// Samples list (open, delete).
    /// </summary>
    public class SampleDetailsTests : AppTest
    {
        [Fact]
        public void SavedDetails_CountAsCollected_AndTheSampleOpensFromTheSamplesList()
        {
            // Two samples with only the first filled in, so the counter after saving reads 1/2.
            var asset = NewSampleOnJob(2);
            Flow.FillSample(Phone, asset);
            Phone.Tap("Save");

            Assert.Equal("SelectSamplesPage", Phone.TopPageName);
            Assert.True(Flow.Toasted(Phone, Constants.MSG_RECORDSAVED), string.Join("\n", Phone.Messages));
            Assert.True(Phone.Shows("1/2 Samples Needs to be collected"), Phone.Screen());
            // The CoC number is the first " | "-separated field of the row.
            var coc = Flow.Rows(Phone)[0].Split(" | ")[0];

            Flow.BackTo(Phone, "SamplesPage");
            // FillSample types no date here, so the Samples row is expected to carry today's date
            // in the long en-GB form, between the analysis and the CoC number.
            var row = $"{asset} | {Flow.Analysis} | {DateTime.Today.ToString("dddd, d MMMM yyyy", System.Globalization.CultureInfo.GetCultureInfo("en-GB"))} | {coc}";
            Assert.Equal(new[] { row }, Flow.Rows(Phone));

            Phone.Tap(row);
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);
            Assert.True(Phone.Shows(coc), Phone.Screen());
            // Two entries share the "Enter Asset" hint: the first shows the asset type and the
            // second the asset name, as Flow.Entry's indexes 0 and 1 select.
            Assert.True(Phone.Shows($"\"Enter Asset\": {Flow.AssetType}"), Phone.Screen());
            Assert.True(Phone.Shows($"\"Enter Asset\": {asset}"));
            Assert.True(Phone.Shows("\"Enter Asset Area\": Ground"));
            Assert.True(Phone.Shows("\"Enter Asset Location\": Kitchen"));
            Assert.True(Phone.Shows("\"Enter Temperature\": 12.5"));
            Assert.True(Phone.Shows($"\"Enter Analysis Type\": {Flow.Analysis}"));
        }

        [Fact]
        public void Save_ListsMissingFields_AndRefusesABadTemperatureOrAFutureDate()
        {
            NewSampleOnJob(1);
            // Saving an empty form shows all six validation messages together and stays on the
            // page.
            Phone.Tap("Save");
            foreach (var text in new[]
                     {
                         Constants.VALIDATION_SELECTASSETTYPE, Constants.VALIDATION_ASSETAREA, Constants.VALIDATION_ASSETSPACE,
                         Constants.VALIDATION_ASSET, Constants.VALIDATION_TEMPERATURE, Constants.VALIDATION_SELECTANALYSISTYPE
                     })
            {
                Assert.True(Phone.Shows(text), text + "\n" + Phone.Screen());
            }
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);

            // Everything but the temperature.
            Flow.FillSample(Phone, Flow.Unique("Asset"), temperature: null);
            Phone.Tap("Save");
            // Only the temperature message remains; the asset message being gone shows the other
            // fields passed.
            Assert.True(Phone.Shows(Constants.VALIDATION_TEMPERATURE), Phone.Screen());
            Assert.False(Phone.Shows(Constants.VALIDATION_ASSET));

            // Zero is refused even though it parses as a number.
            Phone.Type("Enter Temperature", "0");
            Phone.Tap("Save");
            Assert.True(Phone.Shows(Constants.VALIDATION_TEMPERATURE), Phone.Screen());
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);

            Phone.Type("Enter Temperature", "12.5");
            // Tomorrow's date is refused. The temperature message being gone shows that 12.5 was
            // accepted this time.
            Phone.Type("date: ", DateTime.Today.AddDays(1).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            Phone.Tap("Save");
            Assert.True(Phone.Shows(Constants.ERR_FUTUREDATE), Phone.Screen());
            Assert.False(Phone.Shows(Constants.VALIDATION_TEMPERATURE));
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);

            // A new asset may not take the name of the client's asset in another building.
            Phone.Type("date: ", DateTime.Today.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture));
            // Entry index 1 is the asset name, not the asset type.
            Phone.Do($"type {Flow.Entry(Phone, "Enter Asset", 1)} CAL-01");
            Phone.Tap("Save");
            Assert.True(Phone.Shows(Constants.MSG_ASSETALREADYEXIST), Phone.Screen());
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);
        }

        [Fact]
        public void SavedTemperatureKeepsItsDecimalsOnAPhoneWithADecimalComma()
        {
            var asset = NewSampleOnJob(1);
            // CurrentCulture belongs to each thread, so it is read and changed on the UI thread
            // through OnUi. The finally block restores it so the tests that follow do not run
            // under de-DE.
            var culture = Phone.OnUi(() => System.Globalization.CultureInfo.CurrentCulture);
            Phone.OnUi(() => System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
            try
            {
                Flow.FillSample(Phone, asset);
                Phone.Tap("Save");
            }
            finally
            {
                Phone.OnUi(() => System.Globalization.CultureInfo.CurrentCulture = culture);
            }

            // The sample is reopened after the culture is restored; showing 12.5 proves the value
            // saved under de-DE kept its decimals.
            Phone.Tap(Flow.Rows(Phone)[0]);
            Assert.True(Phone.Shows("\"Enter Temperature\": 12.5"), Phone.Screen());
        }

        [Fact]
        public void Save_RefusesASecondSampleOfTheSameAnalysisMatrixDayAndAsset()
        {
            var asset = NewSampleOnJob(2);
            // Using yesterday at 08:00 and 09:00 puts both samples on the same day at different
            // times, and keeps them clear of the future-date check at any hour the test runs.
            var yesterday = DateTime.Today.AddDays(-1);
            Flow.FillSample(Phone, asset, when: yesterday.AddHours(8));
            Phone.Tap("Save");
            Assert.True(Phone.Shows("1/2 Samples Needs to be collected"), Phone.Screen());

            // The second row is the other sample on the job; saving it with the same asset,
            // analysis, matrix and day is refused.
            Phone.Tap(Flow.Rows(Phone)[1]);
            Flow.FillSample(Phone, asset, when: yesterday.AddHours(9));
            Phone.Tap("Save");
            Assert.True(Phone.Shows(Constants.ERR_SAMPLEEXIST), Phone.Screen());
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);
        }

        [Fact]
        public void DeleteOnSamplesList_AsksFirst_NoKeepsTheSample_YesRemovesIt()
        {
            var asset = NewSampleOnJob(1);
            Flow.FillSample(Phone, asset);
            Phone.Tap("Save");
            Flow.BackTo(Phone, "SamplesPage");
            Assert.Single(Flow.Rows(Phone));

            Phone.Tap("[delete.png]");
            Assert.True(Phone.Shows("DELETE"), Phone.Screen());
            Assert.True(Phone.Shows(Constants.ALERT_DELETESAMPLE), Phone.Screen());
            // NO only closes the dialog, so the page and the single row stay.
            Phone.Tap("NO");
            Assert.Equal("SamplesPage", Phone.TopPageName);
            Assert.Single(Flow.Rows(Phone));

            Phone.Tap("[delete.png]");
            Phone.Tap("YES");
            // YES deletes the sample; the empty list then shows its placeholder text.
            Assert.True(Flow.Toasted(Phone, Constants.MSG_RECORDDELETED), string.Join("\n", Phone.Messages));
            Assert.Empty(Flow.Rows(Phone));
            Assert.True(Phone.Shows("No information to display."), Phone.Screen());
        }

        /// <summary>Signs in, makes a job with <paramref name="count"/> samples and opens the first; returns a fresh asset name.</summary>
        private string NewSampleOnJob(int count)
        {
            SignIn();
            Flow.JobWithSamples(Phone, count);
            // Ends on SAMPLE DETAILS for the first sample. The returned name is fresh, so the
            // asset checks cannot match an asset saved by another test.
            Phone.Tap(Flow.Rows(Phone)[0]);
            Assert.Equal("SampleDetailsPage", Phone.TopPageName);
            return Flow.Unique("Asset");
        }
    }
}
