using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;
using System.Windows.Media;
using Structure;

namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>
    /// This class is the ViewModel for the ManufacturerView. It contains all staff to use the ManufacturerView like Methods for Validation or Data conversion, Commands or Properties.
    /// Technically it inherits the PropertyChanged Event which enable properties to notify the view that the data changed.
    /// </summary>
    class ManufacturerViewModel : ViewModelBase, IManufacturerViewModel
    {
        #region Properties

        public ImageSource ManufacturerPicture { get; set; }

        #endregion

        #region Constructors

        public ManufacturerViewModel(IDatabaseAccess databaseAccess, IPictureRepository pictureRepository)
        {
            LoadManufPicture(databaseAccess, pictureRepository);
        }
        #endregion

        /// <summary>
        /// The picture is loaded only when LoadManufacturerPictureFromDatabase is "true" in any
        /// casing. Otherwise ManufacturerPicture stays null. A null setting throws.
        /// </summary>
        private void LoadManufPicture(IDatabaseAccess databaseAccess, IPictureRepository pictureRepository)
        {
            
            if (!Configuration.LoadManufacturerPictureFromDatabase.ToLower().Equals("true"))
            {
                return;
            }
            ManufacturerInfo manufacturerInfo = databaseAccess.GetManufacturerInfo();

            // Only the picture at index 0 is used. The manufacturer info and that picture must
            // both exist.
            if (manufacturerInfo != null && manufacturerInfo.GetPicture(0) != null)
            {
                ManufacturerPicture = pictureRepository.GetImageSourceFromFile(manufacturerInfo.GetPicture(0).BinaryContent);
            }
        }

    }
}
