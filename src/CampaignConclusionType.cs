/// <summary>
/// None is 0 and means the campaign is still going. Saved as an int.
/// </summary>
public enum CampaignConclusionType
{
    None,
    Won,
    Lost
}
