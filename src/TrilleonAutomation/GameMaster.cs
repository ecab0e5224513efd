using System.Collections;
using UnityEngine;

namespace TrilleonAutomation
{
    /// <summary>
    /// The game's side of the automation: the name the test account plays under, and the console
    /// cheats that let timed work finish within a test's waits. It only talks to the game through
    /// its console, so the automation runner can hold it.
    /// </summary>
    public class GameMaster
    {
        public static string Player_Name { get; set; }

        public Commands commands = new Commands();

        public class Commands
        {
            /// <summary>
            /// How many of each speed-up item GrantSpeedups gives.
            /// </summary>
            private const int SpeedupCount = 100;

            /// <summary>
            /// Gives the account speed-up items through the GIVE console command, then waits for the
            /// server's reply to arrive.
            /// </summary>
            public IEnumerator GrantSpeedups()
            {
                UnityConsoleBroker.SendCommand("GIVE", string.Format("speedup_1h {0}", SpeedupCount));
                UnityConsoleBroker.SendCommand("GIVE", string.Format("speedup_1m {0}", SpeedupCount));
                yield return new WaitForSecondsRealtime(1f);
            }

            /// <summary>
            /// Sets the raid cheat that makes every march launched from now on take one second, so
            /// missions complete as soon as they are launched.
            /// </summary>
            public IEnumerator CompleteAllActiveMissions()
            {
                UnityConsoleBroker.SendCommand("RAIDGOD", "duration=1");
                yield return null;
            }
        }
    }
}
