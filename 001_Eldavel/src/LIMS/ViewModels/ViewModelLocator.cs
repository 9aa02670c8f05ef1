/*
 * Exposes one property per registered view model so views can bind to them by name. Each getter
 * asks the CommonServiceLocator for its type. The static constructor builds the Autofac container
 * before any getter can run. BootStrap registers every type without a lifetime, so Autofac's
 * default applies and each read of a property creates a new view model.
 */
using Eldavel.Mobile.Shared.Forms.ViewModels;

namespace LIMS.ViewModels
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, so
        /// ServiceLocator.Current has a provider by the time a getter first runs.
        /// </summary>
        static ViewModelLocator()
        {
            Helpers.BootStrap.Initialize();
        }

        /// <summary>
        /// Adding a view model needs both a registration in BootStrap and a property here, because
        /// resolving an unregistered type fails.
        /// </summary>
        public LoginPageViewModel LoginPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<LoginPageViewModel>();
        public ForgotPasswordPageViewModel ForgotPasswordPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<ForgotPasswordPageViewModel>();
        public MainMasterDetailPageViewModel MainMasterDetailPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<MainMasterDetailPageViewModel>();
        public SamplesPageViewModel SamplesPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SamplesPageViewModel>();
        /// <summary>
        /// The property name differs from the type, so bindings must use
        /// SelectClientPopupViewModel.
        /// </summary>
        public SelectOrgPopupViewModel SelectClientPopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SelectOrgPopupViewModel>();
        /// <summary>
        /// Each read constructs a new SyncPageViewModel. Reading it twice builds two, and the
        /// second one's constructor detaches the first from SyncService events and takes over
        /// LoadDataAction.
        /// </summary>
        public SyncPageViewModel SyncPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SyncPageViewModel>();
        public AlertPopupViewModel AlertPopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AlertPopupViewModel>();
        public AddSamplePageViewModel AddSamplePageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AddSamplePageViewModel>();
        public AddJobPageViewModel AddJobPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AddJobPageViewModel>();
        public AddNewBuildingPageViewModel AddNewBuildingPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AddNewBuildingPageViewModel>();
        public JobDetailsPageViewModel JobDetailsPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<JobDetailsPageViewModel>();
        public SampleDetailsPageViewModel SampleDetailsPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SampleDetailsPageViewModel>();
        public MatrixTypePageViewModel MatrixTypePageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<MatrixTypePageViewModel>();
        public AddSamplePopupViewModel AddSamplePopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AddSamplePopupViewModel>();
        public SelectSamplesPageViewModel SelectSamplesPageViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SelectSamplesPageViewModel>();
        public SubmitJobPopupViewModel SubmitJobPopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SubmitJobPopupViewModel>();
        public SyncPopupViewModel SyncPopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<SyncPopupViewModel>();
        public AssetTypePopupViewModel AssetTypePopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AssetTypePopupViewModel>();
        public AnalysisTypePopupViewModel AnalysisTypePopupViewModel => CommonServiceLocator.ServiceLocator.Current.GetInstance<AnalysisTypePopupViewModel>();
    }
}
