// Namespaces that LIMS files import but that hold no types yet.
namespace LIMS.Interfaces { }
namespace LIMS.Models { }
namespace LIMS.Services { }
namespace LIMS.Utilities { }
namespace LIMS.ViewModels.Popups { }
