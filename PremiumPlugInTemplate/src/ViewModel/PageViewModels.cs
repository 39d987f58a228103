namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>The start page; its view shows the texts of the resources.</summary>
    public class StartPageViewModel : ViewModelBase
    {
    }

    /// <summary>The catalogue update page; its view shows the texts of the resources.</summary>
    public class UpdateViewModel : ViewModelBase
    {
    }

    public interface IManufacturerViewModel
    {
    }

    public interface IProductFamilySearchViewModel
    {
    }
}
