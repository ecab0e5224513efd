/*
 * Asset that holds one prefab per mail layout and instantiates the one matching a message's prefab
 * key; DetailsMailPanel parents the result under its report list.
 */
using UnityEngine;

[CreateAssetMenu]
public class MailPrefabFactory : ScriptableObject
{
    public ResourceReportPrefab resourceReportPrefab;
    public BattleReportPrefab   battleReportPrefab;
    public SimpleMailPrefab     simpleMailPrefab;
    public ScoutingReportPrefab scoutingReportPrefab;
    public MissionReportPrefab  missionReportPrefab;
    public ObituaryReportPrefab obituaryReportPrefab;
    public OfferReceiptReportPrefab offerReceiptReportPrefab;

    /// <summary>
    /// Returns a new copy on every call, which DetailsMailPanel clears on exit. SimpleText and any
    /// key not listed both fall back to the simple text layout, so a key added without its own case
    /// shows that message as plain text.
    /// </summary>
    public MonoBehaviour Create(Mailbox.PrefabKey key)
    {
        MonoBehaviour result = null;

        switch (key)
        {
            case Mailbox.PrefabKey.BattleReport:
                result = Instantiate(battleReportPrefab);
                break;

            case Mailbox.PrefabKey.ResourceReport:
                result = Instantiate(resourceReportPrefab);
                break;

            case Mailbox.PrefabKey.ScoutingReport:
                result = Instantiate(scoutingReportPrefab);
                break;

            case Mailbox.PrefabKey.MissionReport:
                result = Instantiate(missionReportPrefab);
                break;

            case Mailbox.PrefabKey.ObituaryReport:
                result = Instantiate(obituaryReportPrefab);
                break;

            case Mailbox.PrefabKey.OfferReceiptReport:
                result = Instantiate(offerReceiptReportPrefab);
                break;

            case Mailbox.PrefabKey.SimpleText:
            default:
                result = Instantiate(simpleMailPrefab);
                break;
        }

        return result;
    }
}
