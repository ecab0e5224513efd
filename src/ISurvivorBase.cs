/*
 * Describes a survivor as the rest of the game sees it. It covers identity and text, rarity, level
 * and power, and availability flags. It also exposes stats, talents and promotion cost, and an
 * upgrade that goes through a network call with success and error callbacks and a chosen talent
 * ID.
 */
using System.Collections.Generic;
public interface ISurvivorBase {
    int Id();
    int Rarity();
    int PowerLevel { get; }
    int Level { get; }
    string Name();
    string Flavor();
    string TemplateName();
    SurvivorBase.Class Clazz();
    bool Available { get; }
    bool Busy { get; }
    bool Council { get; }
    string TroopTypeKey { get; }
    bool Upgrade(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error, int talentChoiceId);
    StatEntry GetStat(SurvivorBase.Stat stat);
    ServerData.Commerce.ICommerceCost NextPromotionCost { get; }
    ItemArchetype ManualArchetype { get; }
    Talent TalentForRarity(int rarity);
    void CollectTalentsRelevantToBlackboard(ref List<Talent> result, Talent.Blackboard blackboard);
    ImageRef ClassIcon { get; }
    ImageRef Portrait();
}
