// Replacement for the maker's COM luminaire converter (UnifiedLuminaireData), called members only:
// it loads a photometry file and saves its light emitting object as EULUMDAT, on the small
// photometry core of this folder.
using System;
using System.Text;
using Stubs.Photometry;

namespace Dial.Dialux.UnifiedLuminaireData
{
    public enum NatLightEmittingFileForm : uint
    {
        natLightEmittingEulumdat = 1
    }

    public interface IProduct
    {
        void LoadFromSafearray(ref object content);
        DataItem get_DataItem(int index);
    }

    public class Product : IProduct
    {
        private DataItem _item;

        public void LoadFromSafearray(ref object content)
        {
            _item = new DataItem(new LightEmittingObject(LightDistribution.Read((byte[])content)));
        }

        public DataItem get_DataItem(int index)
        {
            if (_item == null || index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return _item;
        }
    }

    public class DataItem
    {
        private readonly LightEmittingObject _lightEmittingObject;

        internal DataItem(LightEmittingObject lightEmittingObject)
        {
            _lightEmittingObject = lightEmittingObject;
        }

        public LightEmittingObject get_LightEmittingObj(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return _lightEmittingObject;
        }
    }

    public class LightEmittingObject
    {
        private readonly LightDistribution _distribution;

        internal LightEmittingObject(LightDistribution distribution)
        {
            _distribution = distribution;
        }

        /// <summary>The file bytes in the given form; only EULUMDAT is written.</summary>
        public object SaveAsSafearray(uint form)
        {
            if (form != (uint)NatLightEmittingFileForm.natLightEmittingEulumdat)
                return null;
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(_distribution.ToLdt());
        }
    }
}
