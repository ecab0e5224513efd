/*
 * Client copies of map characters and their flag appearance. FlagData packs seven small indices
 * into two ints, each treated as four big-endian bytes. It reads and writes them through one
 * shared static byte buffer. CharacterData is filled by Serialize, which marks it dirty so
 * CharacterDataManager picks it up. On deletion it removes itself from the manager's active set.
 */
using static JsonSerializable;
using Core.Utility;

namespace ServerData.Map.Characters
{
    /// <summary>
    /// textureChoices holds, from the high byte down: background texture, icon texture, icon
    /// palette, text palette. paletteChoices holds background palettes 0 to 2 in its top three
    /// bytes.
    /// </summary>
    public class FlagData : ClassPool<FlagData>, System.ICloneable, ISerializable
    {
        public int textureChoices;
        public int paletteChoices;

        public FlagData()
        {

        }

        public FlagData(int textureChoices, int paletteChoices)
        {
            this.textureChoices = textureChoices;
            this.paletteChoices = paletteChoices;
        }

        /// <summary>
        /// Scratch space shared by every instance. Each accessor refills it from the field before
        /// use, so its contents between calls carry no meaning.
        /// </summary>
        static byte[] bytes = new byte[4];

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("tc", ref textureChoices);
            s.Serialize("pc", ref paletteChoices);
        }

        /// <summary>
        /// Splits an int high byte first. For example, 0x01020304 gives bytes 1, 2, 3, 4.
        /// </summary>
        private void Extract(int val)
        {
            bytes[0] = (byte)(val >> 0x18);
            bytes[1] = (byte)(val >> 0x10);
            bytes[2] = (byte)(val >> 0x08);
            bytes[3] = (byte)(val);
        }

        private void Stuff(ref int data)
        {
            // Rebuilds the int from the four bytes in the same order, so Extract then Stuff
            // returns the original value.
            data = (bytes[0] << 0x18) | (bytes[1] << 0x10) | (bytes[2] << 0x08) | (bytes[3]);
        }

        public int backgroundTextureIndex
        {
            get
            {
                Extract(textureChoices);
                return bytes[0];
            }
            // Setting 5 on textureChoices 0x01020304 gives 0x05020304. Values above 255 are
            // truncated: 300 is stored as 44.
            set
            {
                Extract(textureChoices);
                bytes[0] = (byte)value;
                Stuff(ref textureChoices);
            }
        }

        public int iconTextureIndex
        {
            get
            {
                Extract(textureChoices);
                return bytes[1];
            }
            set
            {
                Extract(textureChoices);
                bytes[1] = (byte)value;
                Stuff(ref textureChoices);
            }
        }

        public int backgroundPaletteIndex0
        {
            get
            {
                Extract(paletteChoices);
                return bytes[0];
            }
            set
            {
                Extract(paletteChoices);
                bytes[0] = (byte)value;
                Stuff(ref paletteChoices);
            }
        }

        public int backgroundPaletteIndex1
        {
            get
            {
                Extract(paletteChoices);
                return bytes[1];
            }
            set
            {
                Extract(paletteChoices);
                bytes[1] = (byte)value;
                Stuff(ref paletteChoices);
            }
        }

        public int backgroundPaletteIndex2
        {
            get
            {
                Extract(paletteChoices);
                return bytes[2];
            }
            set
            {
                Extract(paletteChoices);
                bytes[2] = (byte)value;
                Stuff(ref paletteChoices);
            }
        }

        /// <summary>
        /// Stored in the third byte of textureChoices, not in paletteChoices.
        /// </summary>
        public int iconPaletteIndex
        {
            get
            {
                Extract(textureChoices);
                return bytes[2];
            }
            set
            {
                Extract(textureChoices);
                bytes[2] = (byte)value;
                Stuff(ref textureChoices);
            }
        }

        public int textPaletteIndex
        {
            get
            {
                Extract(textureChoices);
                return bytes[3];
            }
            set
            {
                Extract(textureChoices);
                bytes[3] = (byte)value;
                Stuff(ref textureChoices);
            }
        }

        public object Clone()
        {
            // Copies only the two packed ints, which hold all the flag state.
            return new FlagData(textureChoices, paletteChoices);
        }
    }

    public class CharacterData : IDeletable
    {
        public int Id;
        public string Image;
        public string Name;
        public string GuildAbbr;
        public int Level;
        public int AvatarId;
        public int Power;
        public long GuildId;
        public FlagData FlagData;

        #region IDeletable

        public bool IsDirty
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Removes the character from the manager's active map only when the manager singleton
        /// exists.
        /// </summary>
        public void AfterDelete()
        {
            if (CharacterDataManager.exists)
            {
                CharacterDataManager.instance.RemoveCharacter(this);
            }
        }


        public bool IsPlayer { get { return Character.Instance.id == Id; } }
        /// <summary>
        /// A GuildId of 0 never matches, so two players without a guild are not guildmates.
        /// </summary>
        public bool IsGuildmate { get { return GuildId != 0 && GuildId == Account.Instance.GetGuildId(); } }

        #region ISerializable

        public long SerializationID
        {
            get { return Id; }
        }

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("id", ref Id);
            s.Serialize("image", ref Image);
            s.Serialize("display_name", ref Name);
            s.Serialize("level", ref Level);
            s.Serialize("avatar", ref AvatarId);
            s.Serialize("power", ref Power);
            s.Serialize("guild_id", ref GuildId);
            s.Serialize<FlagData>("flag_data", ref FlagData);
            s.Serialize("guild_abbr", ref GuildAbbr);

            // Flags this entry so the manager's next pass files it and raises an event.
            IsDirty = true;
        }

        #endregion
    }
}
