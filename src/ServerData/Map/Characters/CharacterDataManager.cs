/*
 * Tracks characters sent by the server. SerializeCharacters reads them into SerializedCharacters.
 * Each entry that has just been serialized, and so is dirty, is then copied into ActiveCharacters
 * by id, firing CharacterUpdated for known ids and CharacterLoaded for new ones. Lookups use
 * ActiveCharacters only.
 */
using System.Collections.Generic;
using static JsonSerializable;

namespace ServerData.Map.Characters
{
    public class CharacterDataManager : SingletonMonoBehaviour<CharacterDataManager, DontCreateOnRequest>
    {
        #region Events
        public delegate void CharacterDataChangedHander(CharacterData characterData);
        public CharacterDataChangedHander CharacterUpdated;
        public CharacterDataChangedHander CharacterLoaded;
        #endregion

        #region Data
        public List<CharacterData> SerializedCharacters = new List<CharacterData>();
        public Dictionary<int, CharacterData> ActiveCharacters = new Dictionary<int, CharacterData>();
        #endregion

        #region Query
        /// <summary>
        /// Returns null for any id not in the active map.
        /// </summary>
        public CharacterData GetCharacter(int id)
        {
            CharacterData character;
            if (ActiveCharacters.TryGetValue(id, out character))
            {
                return character;
            }

            return null;
        }

        internal void RemoveCharacter(CharacterData character)
        {
            // Called from CharacterData.AfterDelete. This leaves SerializedCharacters untouched.
            ActiveCharacters.Remove(character.Id);
        }
        #endregion

        public void SerializeCharacters(IStreamSerializer s)
        {
            if (s.SerializeList("characters", ref SerializedCharacters))
            {
                foreach (CharacterData currentCharacter in SerializedCharacters)
                {
                    // Only entries serialized in this pass are dirty. Clearing the flag stops a
                    // later pass from raising their events again.
                    if (currentCharacter.IsDirty)
                    {
                        currentCharacter.IsDirty = false;
                        if (ActiveCharacters.ContainsKey(currentCharacter.Id))
                        {
                            // Replaces the stored object, since the list may hold a new instance
                            // for the same id.
                            ActiveCharacters[currentCharacter.Id] = currentCharacter;

                            if (CharacterUpdated != null)
                            {
                                CharacterUpdated(currentCharacter);
                            }
                        }
                        else
                        {
                            ActiveCharacters.Add(currentCharacter.Id, currentCharacter);

                            if (CharacterLoaded != null)
                            {
                                CharacterLoaded(currentCharacter);
                            }
                        }
                    }
                }
            }
        }
    }
}
