using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eldavel.Mobile;
using LIMS.Device;
using Xunit;

namespace LIMS.Tests
{
    /// <summary>
    /// Issue "job flow": Samples "+" → NEW JOB → ADD DETAILS → JOB DETAILS → SELECT WATER MATRIX → Select samples →
    /// add samples → submit the job.
    /// </summary>
    public class JobFlowTests : AppTest
    {
        [Fact]
        public void AddDetails_ListsMissingFields_ThenSavesTheBuildingIntoNewJob()
        {
            SignIn();
            Flow.SelectClient(Phone);
            Phone.Tap("[add_new.png]");
            Phone.Tap("[add_new.png]");
            Assert.Equal("AddNewBuildingPage", Phone.TopPageName);

            Phone.Tap("Save");
            Assert.True(Phone.Shows(Constants.VALIDATION_CUSTOMER), Phone.Screen());
            Assert.True(Phone.Shows(Constants.VALIDATION_SITE));
            Assert.True(Phone.Shows(Constants.VALIDATION_BUILDING));
            Assert.Equal("AddNewBuildingPage", Phone.TopPageName);

            var (site, building) = (Flow.Unique("Site"), Flow.Unique("Block"));
            Phone.Type("Enter Customer", "ACME");
            Phone.Type("Enter Site", site);
            Phone.Type("Enter Building", building);
            Phone.Tap("Save");
            Assert.True(Flow.Toasted(Phone, Constants.MSG_RECORDSAVED), string.Join("\n", Phone.Messages));
            Assert.Equal("AddJobPage", Phone.TopPageName);
            Assert.True(Phone.Find($"{site}, {building}") > 0, Phone.Screen());
        }

        [Fact]
        public void AddSample_RefusesAnEmptyJobRef_AndARefOfAnotherJob()
        {
            SignIn();
            Flow.SelectClient(Phone);
            var first = Flow.AddBuilding(Phone);
            var second = Flow.AddBuilding(Phone);
            var jobRef = Flow.Unique("JOB");

            // The first job keeps the ref (the back arrow saves it).
            Phone.Tap(first);
            Flow.TypeJobRef(Phone, jobRef);
            Phone.Tap("[arrow_back.png]");
            Assert.Equal("AddJobPage", Phone.TopPageName);

            Phone.Tap(second);
            Phone.Tap("[add_new.png]");
            Assert.True(Flow.Toasted(Phone, Constants.ERR_JOBREFEMPTY), string.Join("\n", Phone.Messages));
            Assert.Equal("JobDetailsPage", Phone.TopPageName);

            Flow.TypeJobRef(Phone, jobRef);
            Phone.Tap("[add_new.png]");
            Assert.True(Flow.Toasted(Phone, Constants.ERR_JOBREF), string.Join("\n", Phone.Messages));
            Assert.Equal("JobDetailsPage", Phone.TopPageName);

            // The hardware back closes only this page, and the ref stays with the first job.
            Phone.Do("back");
            Assert.Equal("AddJobPage", Phone.TopPageName);
        }

        [Fact]
        public void AddSamples_AddsRowsWithDistinctCocNumbers_CountedOnJobDetails()
        {
            SignIn();
            Flow.SelectClient(Phone);
            Phone.Tap(Flow.AddBuilding(Phone));
            Flow.TypeJobRef(Phone, Flow.Unique("JOB"));
            Phone.Tap("[add_new.png]");
            Assert.Equal("MatrixTypePage", Phone.TopPageName);
            Phone.Tap(Flow.Matrix);
            Assert.Equal("SelectSamplesPage", Phone.TopPageName);

            Phone.Tap("[add_new.png]");
            Assert.Equal("AddSamplePopup", Phone.TopPageName);
            Phone.Tap("+");
            Phone.Tap("+");
            Phone.Tap("+");
            Phone.Tap("-");
            Assert.True(Phone.Find("entry: 3") > 0, Phone.Screen());
            // A count that is not a whole number keeps the last one.
            Phone.Type("entry: 3", "3.");
            Assert.Empty(Phone.AppErrors);
            Phone.Tap("Add");

            Assert.True(Flow.Toasted(Phone, Constants.MSG_RECORDSAVED), string.Join("\n", Phone.Messages));
            var cocs = Flow.Rows(Phone).Select(r => r.Split(" | ")[0]).ToList();
            Assert.Equal(3, cocs.Count);
            Assert.Equal(3, cocs.Distinct().Count());
            Assert.True(Phone.Shows("0/3 Samples Needs to be collected"), Phone.Screen());

            Flow.BackTo(Phone, "JobDetailsPage");
            Assert.True(Phone.Shows("0 of 3 Samples added"), Phone.Screen());
            Assert.True(Phone.Find("Potable Water | 3 Samples") > 0, Phone.Screen());
        }

        [Fact]
        public void SubmitJob_NeedsACollectedSample_ThenDropsUncollectedRowsAndCompletes()
        {
            SignIn();
            Flow.SelectClient(Phone);
            var building = Flow.AddBuilding(Phone);
            Phone.Tap(building);
            Flow.AddSamples(Phone, Flow.Unique("JOB"), 3);
            Flow.BackTo(Phone, "JobDetailsPage");

            Phone.Tap("Submit Job");
            Assert.True(Flow.Toasted(Phone, "No sample collected"), string.Join("\n", Phone.Messages));
            Assert.Equal("JobDetailsPage", Phone.TopPageName);

            Phone.Tap("Potable Water | 3 Samples");
            Phone.Tap(Flow.Rows(Phone)[0]);
            Flow.FillSample(Phone, Flow.Unique("Asset"));
            Phone.Tap("Save");
            Assert.True(Phone.Shows("1/3 Samples Needs to be collected"), Phone.Screen());
            Flow.BackTo(Phone, "JobDetailsPage");

            Phone.Tap("Submit Job");
            Assert.Equal("SubmitJobPopup", Phone.TopPageName);
            Phone.Tap("Yes");
            Assert.True(Flow.Toasted(Phone, "Submitted the jobs successfully"), string.Join("\n", Phone.Messages));
            Assert.Equal("AddJobPage", Phone.TopPageName);

            Phone.Tap(building);
            Assert.True(Phone.Shows("Completed"), Phone.Screen());
            Assert.True(Phone.Shows("1 of 1 Samples added"), Phone.Screen());
            Assert.True(Phone.Find("Potable Water | 1 Samples") > 0, Phone.Screen());
        }
    }

    /// <summary>The path a user takes to get samples on a job, shared by the job-flow and sample-details tests.</summary>
    internal static class Flow
    {
        public const string Matrix = "A. Potable Water";
        public const string AssetType = "Thermostatic Mixing Valve";
        public const string Analysis = "Legionella";

        public static string Unique(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public static bool Toasted(Phone phone, string text) => phone.Messages.Any(m => m.Contains(text, StringComparison.Ordinal));

        /// <summary>After sign-in: picks the client in the Select Client popup.</summary>
        public static void SelectClient(Phone phone)
        {
            phone.Pick("Select Client", "Northwind Estates");
            var screen = phone.Tap("Select");
            Assert.True(phone.TopPageName == "SamplesPage", screen);
        }

        /// <summary>From Samples or NEW JOB: adds a site and building (new ones unless named); returns its NEW JOB row
        /// text ("Site, Building").</summary>
        public static string AddBuilding(Phone phone, string site = null, string building = null)
        {
            if (phone.TopPageName == "SamplesPage")
            {
                phone.Tap("[add_new.png]");
            }
            phone.Tap("[add_new.png]");
            (site, building) = (site ?? Unique("Site"), building ?? Unique("Block"));
            phone.Type("Enter Customer", "ACME");
            phone.Type("Enter Site", site);
            phone.Type("Enter Building", building);
            phone.Tap("Save");
            Assert.Equal("AddJobPage", phone.TopPageName);
            return $"{site}, {building}";
        }

        public static void TypeJobRef(Phone phone, string jobRef)
        {
            var entry = phone.Items.First(i => i.Kind == ItemKind.Entry);
            phone.Do($"type {entry.Number} {jobRef}");
        }

        /// <summary>On JOB DETAILS: sets the ref, picks the matrix and adds <paramref name="count"/> samples (ends on Select samples).</summary>
        public static void AddSamples(Phone phone, string jobRef, int count)
        {
            TypeJobRef(phone, jobRef);
            phone.Tap("[add_new.png]");
            phone.Tap(Matrix);
            phone.Tap("[add_new.png]");
            for (var i = 1; i < count; i++)
            {
                phone.Tap("+");
            }
            phone.Tap("Add");
            Assert.Equal(count, Rows(phone).Count);
        }

        /// <summary>After sign-in: selects the client, adds a building, a job and <paramref name="count"/> samples (ends on Select samples).</summary>
        public static void JobWithSamples(Phone phone, int count)
        {
            SelectClient(phone);
            phone.Tap(AddBuilding(phone));
            AddSamples(phone, Unique("JOB"), count);
        }

        /// <summary>Signed in: a new building's job with one of two samples collected, then submitted;
        /// returns the collected sample's CoC number.</summary>
        public static string SubmittedJob(Phone phone)
        {
            JobWithSamples(phone, 2);
            return SubmitFirstSample(phone, Unique("Asset"));
        }

        /// <summary>On Select samples: fills in the first sample on <paramref name="asset"/>, then submits the job;
        /// returns that sample's CoC number.</summary>
        public static string SubmitFirstSample(Phone phone, string asset, string area = "Ground", string space = "Kitchen")
        {
            var row = Rows(phone)[0];
            phone.Tap(row);
            FillSample(phone, asset, area: area, space: space);
            phone.Tap("Save");
            BackTo(phone, "JobDetailsPage");
            phone.Tap("Submit Job");
            phone.Tap("Yes");
            Assert.Equal("AddJobPage", phone.TopPageName);
            return System.Text.RegularExpressions.Regex.Match(row, @"[A-Z]+-\d+-\d+").Value;
        }

        /// <summary>The list rows on the screen (their text after "row N: ").</summary>
        public static List<string> Rows(Phone phone) =>
            phone.Items.Where(i => i.Kind == ItemKind.Row).Select(i => i.Text.Substring(i.Text.IndexOf(": ", StringComparison.Ordinal) + 2)).ToList();

        /// <summary>The n-th entry (from 0) whose hint is <paramref name="hint"/>.</summary>
        public static int Entry(Phone phone, string hint, int n = 0) =>
            phone.Items.Where(i => i.Kind == ItemKind.Entry && i.Text.StartsWith($"entry \"{hint}\":", StringComparison.Ordinal)).ElementAt(n).Number;

        /// <summary>On SAMPLE DETAILS: fills every field (the date and time only when given); does not save.</summary>
        public static void FillSample(Phone phone, string asset, string temperature = "12.5", DateTime? when = null,
            string area = "Ground", string space = "Kitchen")
        {
            phone.Do($"tap {Entry(phone, "Enter Asset", 0)}");
            Assert.Equal("AssetTypePopup", phone.TopPageName);
            phone.Tap(AssetType);
            phone.Type("Enter Asset Area", area);
            phone.Type("Enter Asset Location", space);
            phone.Do($"type {Entry(phone, "Enter Asset", 1)} {asset}");
            if (temperature != null)
            {
                phone.Type("Enter Temperature", temperature);
            }
            if (when != null)
            {
                phone.Type("date: ", when.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                phone.Type("time: ", when.Value.ToString("HH:mm", CultureInfo.InvariantCulture));
            }
            phone.Tap("Enter Analysis Type");
            Assert.Equal("AnalysisTypePopup", phone.TopPageName);
            phone.Tap(Analysis);
            Assert.Equal("SampleDetailsPage", phone.TopPageName);
        }

        /// <summary>Taps the pages' back arrows until <paramref name="page"/> is on top.</summary>
        public static void BackTo(Phone phone, string page)
        {
            for (var i = 0; i < 6 && phone.TopPageName != page; i++)
            {
                phone.Tap("[arrow_back.png]");
            }
            Assert.Equal(page, phone.TopPageName);
        }
    }
}
