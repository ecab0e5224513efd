/*
 * Holds one landmark's id, name, tile, character buffs, schedule text and battle, and invokes the
 * Changed callback after each deserialization. The Is properties report the phase from the battle,
 * treating a battle with an undefined start as locked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static JsonSerializable;

namespace ServerData.Landmark
{
    public class Landmark : ISerializable, ISerializeIdentifiable
    {
        public enum State
        {
            locked = 0,
            infested,
            contested,
            occupied,
        };


        public int id;
        public string name;
        public WorldTile tile;
        public Battle battle;
        public Action Changed;
        public Landmark.State state;
        public string scheduleDescription;
        public List<CharacterBuff> characterBuffs = new List<CharacterBuff>();

        #region ISerializeIdentifiable
        public long SerializationID
        {
            get
            {
                return id;
            }
        }
        #endregion

        /// <summary>
        /// The other three checks rule out this locked case first.
        /// </summary>
        public bool IsLocked { get { return battle.IsNull; } }
        public bool IsInfested { get { return !battle.IsNull && battle.IsInfested; } }
        public bool IsContested { get { return !battle.IsNull && battle.IsContested; } }
        public bool IsBattleOutOfDate { get { return !battle.IsNull && battle.IsOutOfDate; } }


        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("id", ref id);
            s.Serialize("name", ref name);
            s.SerializeInline("tile", ref tile);
            s.SerializeList("character_buffs", ref characterBuffs);
            s.Serialize("schedule_description", ref scheduleDescription);
            s.Serialize("battle", ref battle);
            // Runs after every field is read, so listeners see the complete update.
            if (Changed != null) Changed();
        }

        public override string ToString()
        {
            // Name and tile text are joined with no separator.
            StringBuilder builder = new StringBuilder();
            builder.Append(name);
            builder.Append(tile.ToString());
            return builder.ToString();
        }
    }
}
