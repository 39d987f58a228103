/*
 * Names the luminaire parts and what search table criteria read from them.
 * SearchTableProfile.FromBytes turns the Part and Category attribute texts into these members with
 * a case-sensitive Enum.Parse, so renaming a member stops profiles that name it from loading.
 */
namespace SearchTableWorksEnums
{
    /// <summary>The parts of a luminaire that a search table criterion reads.</summary>
    public enum ProductParts
    {
        Article,
        DesignCriteria,
        Mounting,
        Group,
        Region,
        Leo,
        Equipment,
        Lamp,
        Accessory,
        AccessoryCombi
    }

    /// <summary>What a search table criterion reads of its product part.</summary>
    public enum SearchCategories
    {
        NodeId,
        Name,
        Number,
        Description,
        Picture,
        Ldc,
        SortNo,
        Flux,
        Power,
        Lor,
        Length,
        Width,
        Height,
        Diameter,
        ProductType,
        IkRating,
        AdditionalInfo,
        MountingPlace,
        MountingType,
        Adjustability,
        Shape,
        Protection,
        Controlable,
        LightDistribution,
        Key,
        /// <summary>
        /// Separate from ProductParts.Lamp: a criterion pairs one member of each enum, for example
        /// Part="Lamp" with Category="Flux".
        /// </summary>
        Lamp,
        Count,
        ColorTemperature,
        ColorIndex,
        LampType,
        Socket,
        Color,
        AccessoryType,
        FluxCorrectionFactor,
        Accessories
    }

    public enum SearchTableType
    {
        Default
    }
}
