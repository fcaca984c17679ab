/// <summary>
/// None is 0 and Length is one past the last industry; the industry loops start at Transportation.
/// Saved as an int.
/// </summary>
public enum AcutianIndustryType
{
    None,
    Transportation,
    Communications,
    PublicUtilities,
    Mining,
    Services,
    WholesaleTrade,
    Finance,
    Insurance,
    RealEstate,
    Construction,
    RetailTrade,
    Entertainment,
    Arts,
    Scientific,
    Technical,
    WasteManagement,
    Defense,
    Length
}
