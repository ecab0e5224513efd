using UnityEngine;
using System.Collections.Generic;
using Map.Nodes;

public partial class MapSquadController
{
    /// <summary>
    /// The node shown on the tile this squad last fought over; its base's guards are the other side
    /// of the battle, and Cleanup stands the fallen ones up again.
    /// </summary>
    private NodeObjectFactory.TileVisibleObject tvo;

    /// <summary>
    /// Fights the guards of the base on the fight command's tile, one volley each way every
    /// shootTimeout seconds. The command already says who wins, so the winners cannot be hurt; the
    /// command is done once every loser is dead, or at once when no base is shown there.
    /// </summary>
    void BattleBases()
    {
        MapSquadManager.Command cmd = commands.Peek();

        NodeObjectManager.instance.VisibleNodeObjects.TryGetValue(cmd.targetLocation, out tvo);
        if (tvo == null || tvo.worldObject == null || tvo.worldObject.controller == null)
        {
            PopCommand();
            return;
        }

        MapSquadController defenders = tvo.worldObject.controller;
        bool won = cmd.action == MapSquadManager.Command.Action.FightWin;
        MapSquadController losers = won ? defenders : this;

        if (losers.isDead())
        {
            SetInvincible(survivors, false);
            SetInvincible(defenders.survivors, false);
            PopCommand();
            return;
        }

        battleAmortizeTimer -= Time.deltaTime;
        if (battleAmortizeTimer > 0.0f)
        {
            return;
        }
        battleAmortizeTimer = shootTimeout;

        SetInvincible(survivors, won);
        SetInvincible(defenders.survivors, !won);

        ShootFirstValidTarget(defenders.survivors);
        defenders.ShootFirstValidTarget(survivors);
    }

    static void SetInvincible(List<SurvivorAgent> agents, bool invincible)
    {
        for (int i = 0; i < agents.Count; i++)
        {
            agents[i].invincible = invincible;
        }
    }

    void ShootFirstValidTarget(List<SurvivorAgent> targets)
    {
        for (int i = 0; i < targets.Count; i++)
        {
            SurvivorAgent target = targets[i];
            if (target.IsValidTarget(null))
            {
                Shoot(target);
                return;
            }
        }
    }
}
