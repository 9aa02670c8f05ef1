/*
 * Builds the Autofac container that holds every view model and makes it the process-wide
 * CommonServiceLocator, which ViewModelLocator then queries. Initialize must run before any
 * ServiceLocator.Current lookup, and ViewModelLocator's static constructor calls it.
 */
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using CommonServiceLocator;
using LIMS.ViewModels;

namespace LIMS.Helpers
{
    public class BootStrap
    {
        /// <summary>
        /// Register classes and interface implementations.
        /// </summary>
        public static void Initialize()
        {
            // Each type is registered AsSelf, so it resolves by its concrete class only. With no
            // lifetime given, Autofac creates a fresh instance on every resolve.
            var builder = new ContainerBuilder();
            builder.RegisterType<LoginPageViewModel>().AsSelf();
            builder.RegisterType<ForgotPasswordPageViewModel>().AsSelf();
            builder.RegisterType<MainMasterDetailPageViewModel>().AsSelf();
            builder.RegisterType<SamplesPageViewModel>().AsSelf();
            builder.RegisterType<SelectOrgPopupViewModel>().AsSelf();            
            builder.RegisterType<SyncPageViewModel>().AsSelf();
            builder.RegisterType<AlertPopupViewModel>().AsSelf();
            builder.RegisterType<AddSamplePageViewModel>().AsSelf();
            builder.RegisterType<AddJobPageViewModel>().AsSelf();
            builder.RegisterType<AddNewBuildingPageViewModel>().AsSelf();
            builder.RegisterType<JobDetailsPageViewModel>().AsSelf();
            builder.RegisterType<SampleDetailsPageViewModel>().AsSelf();
            builder.RegisterType<MatrixTypePageViewModel>().AsSelf();
            builder.RegisterType<AddSamplePopupViewModel>().AsSelf();
            builder.RegisterType<SelectSamplesPageViewModel>().AsSelf();
            builder.RegisterType<SubmitJobPopupViewModel>().AsSelf();
            builder.RegisterType<SyncPopupViewModel>().AsSelf();
            builder.RegisterType<AssetTypePopupViewModel>().AsSelf();
            builder.RegisterType<AnalysisTypePopupViewModel>().AsSelf();
            // All registrations must come before Build, because the container is fixed once it is
            // built.
            var container = builder.Build();
            var autofacServiceLocator = new AutofacServiceLocator(container);
            // The provider returns the same locator on every call. Calling Initialize again would
            // build a new container and replace this one.
            ServiceLocator.SetLocatorProvider(() => autofacServiceLocator);
        }               
    }
}
