using System;

/// <summary>
/// Per-value data for EvidenceType: the localized name and description, which warlords the
/// evidence may be used against (blackmail) or handed to (judge), and how much leverage it is
/// worth.
/// </summary>
public class EvidenceTypeData
{
    public readonly EvidenceType Type;
    public readonly string Name = "";
    public readonly string Description = "";
    /// <summary>
    /// None means the evidence cannot be used for blackmail at all.
    /// </summary>
    public readonly EvidenceBlackmailType BlackmailType = EvidenceBlackmailType.None;
    /// <summary>
    /// None means the evidence cannot be handed to any warlord.
    /// </summary>
    public readonly EvidenceJudgeType JudgeType = EvidenceJudgeType.None;
    /// <summary>
    /// Leverage shifted on the warlord the evidence is used on. Zero shifts nothing.
    /// </summary>
    public readonly int BlackmailValue = 0;

    public static EvidenceTypeData[] Lookup = new EvidenceTypeData[(int)EvidenceType.Length];
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;

        for ( EvidenceType i = EvidenceType.None; i < EvidenceType.Length; i++ )
            { Lookup[(int)i] = new EvidenceTypeData(i); }
    }

    public EvidenceTypeData(EvidenceType Type)
    {
        this.Type = Type;

        bool proceed = true;
        switch ( this.Type )
        {
            case EvidenceType.None:
            case EvidenceType.Length:
                proceed = false;
                break;
            case EvidenceType.EvidenceOfBetrayal:
            case EvidenceType.WidespreadConspiracy:
            case EvidenceType.MurderCoverup:
            case EvidenceType.MateBetrayal:
            case EvidenceType.MinorGossip:
                BlackmailType = EvidenceBlackmailType.AnyWarlord;
                JudgeType = EvidenceJudgeType.AnyWarlord;
                // The graver and rarer the secret, the more it is worth. At the odds the Burlusts
                // sell gossip (for 500 credit), a piece is worth about 165 on average, near the
                // leverage a bribe of that price brings a warlord (2000 credit for 600).
                BlackmailValue = this.Type == EvidenceType.WidespreadConspiracy ? 500 : this.Type == EvidenceType.EvidenceOfBetrayal ? 300 :
                    this.Type == EvidenceType.MurderCoverup ? 200 : this.Type == EvidenceType.MateBetrayal ? 100 : 50;
                break;
            default:
                throw new Exception("EvidenceTypeData.ctor: no switch case defined for '" + this.Type.ToString() + "'!");
        }

        if ( proceed )
        {
            Name = Language.Current.GetValue("EvidenceType_Name_" + this.Type);
            Description = Language.Current.GetValue("EvidenceType_Desc_" + this.Type);
        }
    }

    /// <summary>
    /// The warlord the evidence is handed to gains its leverage value. With DoPredictionOnly the
    /// consequence is only reported.
    /// </summary>
    public void DoResultOfTurningInEvidence( Alien Warlord, MetaMapNode Node, bool DoPredictionOnly )
    {
        Warlord.ShiftLeverage( this.BlackmailValue, DoPredictionOnly );
    }
}
