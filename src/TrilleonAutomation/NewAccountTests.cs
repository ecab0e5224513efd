/*
 * Drives a brand-new game account through its opening tutorial as a set of coroutine UI tests: it
 * names the player, plays through the scripted dialogue, then builds, upgrades, recruits, heals
 * and trains in the order the objective chain asks for. Nearly every objective test calls
 * SelectNextObjective twice. The first call, without claim, checks the objective text and presses
 * Go To. The second, with claim, polls for the Claim button and collects the reward. The
 * CurrentObjectiveComplete flag is reset in SetUp, set only by a successful claim, and read in
 * TearDown, which pushes the chain forward after a failed objective test so the next test still
 * finds its own objective. Each objective test checks for the objective that the previous test
 * should have left current, so these tests depend on running in file order.
 */
namespace TrilleonAutomation {
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    /// <summary>
    /// Test class for the new-account flow. It carries DependencyClass(1), and its account-creation
    /// test carries DependencyTest(1). The flag below is reset by SetUp, written only inside
    /// SelectNextObjective's claim loop, and read by TearDown, so it carries a result from a test
    /// body to its own teardown and nowhere else.
    /// </summary>
    [AutomationClass]
    [DependencyClass(1)]
    public class NewAccountTests : MonoBehaviour {
        // To prevent case failures on tests where objective does not complete, but has no impact on test logic or execution.
        // Example: after a failed Level 1 mission, the objective does not show as complete, but the results of said mission
        // are available to be tested. In this case, the testcase failed when the root cause may not have been obvious.
        bool CurrentObjectiveComplete = false;

        /// <summary>
        /// Runs before the class's tests. The speedup grant is awaited to the end before active
        /// missions are completed, so the two steps never overlap.
        /// </summary>
        [SetUpClass]
        public IEnumerator SetUpClass() {
            yield return StartCoroutine(AutomationMaster.GameMaster.commands.GrantSpeedups());
            yield return StartCoroutine(Q.game.commands.CompleteAllActiveMissions());
        }

        /// <summary>
        /// Runs before each test. Resetting CurrentObjectiveComplete here means TearDown judges
        /// only a claim made by the test that just ran. Without the reset, a flag left true by an
        /// earlier passing test would suppress recovery after a later failure.
        /// </summary>
        [SetUp]
        public IEnumerator SetUp() {
            // Must come before any other step of the test, since SelectNextObjective can set the
            // flag to true as soon as the test body starts claiming.
            CurrentObjectiveComplete = false;
            // Clears any popup or dialogue left by the previous test, so each test begins its
            // objective-icon clicks from the HUD rather than from a leftover panel.
            yield return StartCoroutine(Q.help.DismissAnyOpenPopupsOrDialogueOnSetup());
        }

        /// <summary>
        /// Creates the account and checks its starting state: three intro screens, name entry, five
        /// dialogue lines, the saved name in the settings panel, the player's base node and the HUD
        /// objective icon. Every later objective test opens objectives through that icon.
        /// </summary>
        [TestRails(1351)]
        [DependencyTest(1)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_GameState_Ready() {
            // The name is "Automation" followed by the eight characters RandomTitleString returns.
            // It is stored in the static GameMaster.Player_Name, so the settings-panel check
            // further down compares against exactly this value.
            GameMaster.Player_Name = string.Format("Automation{0}", Q.help.RandomTitleString(8, true));
            // Read before anything is typed, so it holds the name the field offers by default. The
            // base-node check at the end uses it to tell a base still showing this default name
            // from a base that is missing altogether.
            string Default_Player_Name = PlayerNamePanelTestObject.input_nameField.text;

            // Advance through initial narrative sequence bits
            Q.assert.IsTrue(PlayerNamePanelTestObject.gui_narrativeText.text.Contains("Welcome to THE WALKING DEAD: MARCH TO WAR"), "Initial narrative screen does not show expected narrative content.");
            // The three intro screens reuse one text element. Each assertion has to run before the
            // Continue click that replaces its text; moving a click above its assertion would
            // compare against the next screen's text.
            yield return StartCoroutine(Q.driver.Click(PlayerNamePanelTestObject.button_continueBtn, "Could not dismiss first new player narrative message."));
            // Contains is used rather than equality, so extra text around the expected phrase on
            // the second screen still passes.
            Q.assert.IsTrue(PlayerNamePanelTestObject.gui_narrativeText.text.Contains("Your arrival has not yet been noticed"), "Second narrative screen does not show expected narrative content.");
            yield return StartCoroutine(Q.driver.Click(PlayerNamePanelTestObject.button_continueBtn, "Could not dismiss second new player narrative message."));
            Q.assert.IsTrue(PlayerNamePanelTestObject.gui_narrativeText.text.Contains("you and your partner AMIRA have just come to the aid of a group led by RICK GRIMES"), "Third narrative screen does not show expected narrative content.");
            yield return StartCoroutine(Q.driver.Click(PlayerNamePanelTestObject.button_continueBtn, "Could not dismiss third new player narrative message."));
            // SendKeys is not yielded, so the name is entered in the same step and the confirm
            // click follows straight after it.
            Q.driver.SendKeys(PlayerNamePanelTestObject.input_nameField, GameMaster.Player_Name);
            // Confirming the name is what triggers the dialogue awaited below; the first wait
            // allows up to 30 seconds for it to appear.
            yield return StartCoroutine(Q.driver.Click(PlayerNamePanelTestObject.button_confirmName, "Could not confirm a new player name for account."));

            // Advance through narrative dialogue triggered by name entry
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "This was just supposed to be a supply run, not a fight.", "Dialogue where Rick Grimes is introduced does not appear or has unexpected text when beginning new account experience.", 30f));
            // The dialogue alternates between the left and right speaker text elements. Each line
            // is awaited with TextContains for up to 30 seconds, then continue is clicked with its
            // own 30-second limit. Every click is made only after its line is shown, so each wait
            // and click pair must stay together and in this order.
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            // This line is read from the right-hand text element. Swapping left and right would
            // wait on an element that never receives this text and time out after 30 seconds.
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "I do know you.", "Dialogue where Amira responds to Rick's intro does not appear or has unexpected text.", 30f));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "I'm Amira.", "Dialogue where Amira introduces herself does not appear or has unexpected text.", 30f));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "Stop. Don't volunteer that information.", "Dialogue where Rick tells Amira to stop does not appear or has unexpected text.", 30f));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "I've got to get back to Alexandria", "Dialogue where Rick says he must return to Alexandria does not appear or has unexpected text.", 30f));
            // The fifth click closes the sequence before the avatar button is clicked below.
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));

            // Assert the name applied to the player account matches what was chosen.
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_avatarButton, "Could not confirm a new player name for account."));
            // An exact == comparison, so a difference in case or spacing fails. For example, a
            // panel showing the name in lowercase against the stored "Automation..." value fails.
            Q.assert.IsTrue(SettingsPanelTestObject.gui_playerName.text == GameMaster.Player_Name, "Player name after creating account does not match name initially chosen.");
            // Closing settings returns to the HUD, so the base-node and objective-icon checks
            // below run against the main view.
            yield return StartCoroutine(Q.driver.Click(SettingsPanelTestObject.button_close, "Could not close settings panel after asserting correct player name."));

            // Assert player only has initial state nodes. Buggy behavior where all starting nodes load, but only initial base displays and no other nodes exist to tap.
            if (NodeTileTestObject.get_playersBaseNode(string.Empty) == null) {
                // Reached only when the first lookup found nothing. A hit for the pre-entry
                // default name means the base exists but kept the default name, and the message
                // says so. Otherwise the base is reported as missing.
                if (NodeTileTestObject.get_playersBaseNode(Default_Player_Name) != null) {
                    Q.assert.Fail("Player's base node displays the default name before account creation, rather than the custom name chosen.");
                }
                else {
                    Q.assert.Fail("Could not find player's base on active tile.");
                }
            }

            // Assert no narrative or message displaying after objective sequence.
            Q.assert.IsActiveVisibleAndInteractable(HudPanelTestObject.obj_storyTalkOverlay, "Narrative content failed to disappear after completing initial sequence.", true);
            // The objective icon has to be present here, because SelectNextObjective in every
            // later objective test opens the objective panel through it.
            Q.assert.IsActiveVisibleAndInteractable(HudPanelTestObject.button_narrativeObjective, "No HUD icon appears instructing player on their initial objectives.");
            // Reports three test-case IDs as passed once the assertions above have run.
            Q.assert.MarkTestRailsTestCase(true, 2556916, 2556917, 2556926);
            // The closing yield null ends the coroutine one frame later; most tests below end the
            // same way.
            yield return null;
        }

        #region Initial Objective Testing [DO NOT CHANGE ORDER!]

        /// <summary>
        /// First objective in the chain. It checks that the objective reads "construct food
        /// pallet", builds a food pallet from the plot selector, claims the reward, then checks
        /// that player power rose. It expects the account state left by NewAccount_GameState_Ready.
        /// </summary>
        [TestRails(1351)]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_FoodPallet_CanBuild() {
            // Assert Menu Objective: construct food pallet
            string player_power = HudPanelTestObject.gui_playerPower.text;
            // The power text captured just above is parsed only after the claim. For example,
            // "120" before and "150" after passes, while equal values fail. Text that is not a
            // plain integer makes int.Parse throw instead of asserting. The first argument here
            // only labels failure messages.
            yield return StartCoroutine(SelectNextObjective("food pallet", "construct food pallet"));

            // Activate, Test and Advance Obj: construct a food pallet
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_plotFoodPallet, "Could not select Food Pallet option."));
            // The build is confirmed before the claim poll starts. The poll then gives the Claim
            // button up to sixteen passes of at least a second each to appear.
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_confirm, "Could not confirm construction of Food Pallet."));
            // Claim mode with empty expected text: no objective text is checked, and the loop
            // stops at the first successful Claim click.
            yield return StartCoroutine(SelectNextObjective("food pallet", string.Empty, true));

            // Assert power increased after completing first objective.
            Q.assert.IsTrue(int.Parse(HudPanelTestObject.gui_playerPower.text) > int.Parse(player_power), "Power level did not increase after completing and claiming reward for objective.");

            // Reports two test-case IDs as passed after the power check.
            Q.assert.MarkTestRailsTestCase(true, 2556928, 2556929);
            yield return null;
        }

        /// <summary>
        /// Builds the salvage pallet, claims it, plays the first phone-call dialogue, then checks
        /// that power rose. "food pallet" is passed as the context, which only changes the wording
        /// of failure messages; the expected objective text is "construct salvage pallet".
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_SalvagePallet_CanBuild() {
            // Assert Menu Objective: construct salvage pallet
            string player_power = HudPanelTestObject.gui_playerPower.text;
            // Power was captured just above, before this objective opens, so the later comparison
            // covers both the build reward and anything granted during the dialogue.
            yield return StartCoroutine(SelectNextObjective("food pallet", "construct salvage pallet"));

            // Build Obj: construct a salvage pallet and advance objective.
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_plotSalvagePallet, "Could not select Salvage Pallet option."));
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_confirm, "Could not confirm construction of Salvage Pallet."));
            // After this claim the phone-call dialogue may already be open or may still need
            // starting, which the check below handles.
            yield return StartCoroutine(SelectNextObjective("food pallet", string.Empty, true));

            // Assert Phone Conversation 1: NeganFirst (Player is first contacted by Negan and introduced to crematorium.)
            if (!Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.gui_leftPersonDialogueText)) {
                // The objective icon is clicked only when the left dialogue text is not showing,
                // so an icon click never lands on a sequence that has already started.
                yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, String.Format("Could not select narrative objective icon to begin Negan sequence.")));
            }
            // Unlike the intro dialogue, these waits pass no timeout and so use WaitForCondition's
            // default, while each continue click still allows 30 seconds.
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "Didn't you see the sign? Property of Negan?", "Dialogue where Negan confronts player does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            // Right-hand element again. The speakers alternate left, right, left, right, left
            // across these five lines.
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "Let's be reasonable. We can split it.", "Dialogue where Amira responds to Negan does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "Give them a pass, Negan", "Dialogue where Rick interjects on your behalf does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "Oh, now you're a rules man?", "Dialogue where Negan responds to Rick does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "Just play along", "Dialogue where Rick tells Amira to play along with Negan's demands."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));

            // Power is compared only after the whole dialogue has been clicked through, not right
            // after the claim.
            Q.assert.IsTrue(int.Parse(HudPanelTestObject.gui_playerPower.text) > int.Parse(player_power), "Power level did not increase after completing and claiming reward for objective.");

            // This test reports no test-case ID; it ends once the power assertion has run.
            yield return null;
        }

        /// <summary>
        /// Builds the survivor barracks. This is the first of several tests with the same steps:
        /// check the objective text, press Go To, select the building directly if the Build button
        /// is not showing, build, check the panel header, start the timed build, then claim.
        /// </summary>
        [TestRails(1351)]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_SurvivorBarracks_CanBuild() {
            // Menu Objective: construct survivor barracks
            yield return StartCoroutine(SelectNextObjective("Council Chambers", "construct survivor barracks"));

            // Build Obj: survivor barracks and advance objective.
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_build)) {
                // Fallback for when Go To did not leave a Build button on screen. The barracks is
                // selected by a direct, unyielded call rather than a driver click, and the Build
                // click below carries the failure message if the panel still does not appear.
                BlueprintBaseTestObject.button_click_barracks();
            }
            // The Build click opens the upgrade panel whose header is checked next.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select Build button for Survivor Barracks base panel."));
            // Checked with Contains on the header, so the panel must belong to the barracks. A
            // header for any other building fails here, before the timed build is started.
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Build Survivor Barracks"), "Upgrade Panel does not say BUILD SURVIVOR BARRACKS.");
            // TryClick is given no failure message, unlike Click. Whether the timed build went
            // through is only seen by the claim poll that follows.
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));
            // If this poll runs out of passes, nothing asserts and CurrentObjectiveComplete stays
            // false; TearDown acts on that only when the test has also failed.
            yield return StartCoroutine(SelectNextObjective("Survivor Barracks", string.Empty, true));

            // Reports the barracks test case as passed after the claim poll returns.
            Q.assert.MarkTestRailsTestCase(true, 2556921);
            yield return null;
        }

        /// <summary>
        /// Builds the council chambers with the same steps as the barracks test. It reports no
        /// test-case ID and ends without a trailing yield null.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_CouncilChambers_CanBuild() {
            // Menu Objective: construct council chambers
            yield return StartCoroutine(SelectNextObjective("Council Chambers", "construct council chambers"));

            // Build Obj: council chambers and advance objective.
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_build)) {
                // Fallback selection of the council chambers, used only when Go To left no Build
                // button on screen.
                BlueprintBaseTestObject.button_click_councilChambers();
            }
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select Build button for Council Chambers base panel."));
            // Header check for the council chambers build panel; a panel for any other building
            // fails here.
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Build Council Chambers"), "Upgrade Panel does not say BUILD COUNCIL CHAMBER.");
            // Timed build started without a failure message, as in the other build tests.
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));
            yield return StartCoroutine(SelectNextObjective("Council Chambers", string.Empty, true));
        }

        /// <summary>
        /// Builds the broadcast tower, claims it, then steps through two dialogue lines that follow
        /// the claim.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_BroadcastTower_CanBuild() {
            // Menu Objective: construct broadcast tower
            yield return StartCoroutine(SelectNextObjective("Broadcast Tower", "construct broadcast tower"));

            // Build Obj: broadcast tower and advance objective.
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_build)) {
                BlueprintBaseTestObject.button_click_broadcastTower();
            }
            // Build is clicked whether it was already showing or was brought up by the fallback
            // selection above.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select Build button for Broadcast Tower base panel."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Build Broadcast Tower"), "Upgrade Panel does not say BUILD BROADCAST TOWER.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));
            // The two-line dialogue below is expected to follow this claim without any further
            // objective-icon click.
            yield return StartCoroutine(SelectNextObjective("Broadcast Tower", string.Empty, true));

            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "I haven't seen this many people in a long time.", "Dialogue where Amira comments on survivor does not appear or has unexpected text."));
            // Here the continue button is tapped with TryClick and a 2-second limit, not Click
            // with 30 seconds. The next wait still requires the following line to appear.
            yield return StartCoroutine(Q.driver.TryClick(HudPanelTestObject.button_continueNarrative, 2f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "One person I'd like as a friend is Rick Grimes", "Dialogue where Amira comments on making friends with Rick does not appear or has unexpected text."));
            // The last continue tap uses the same 2-second TryClick.
            yield return StartCoroutine(Q.driver.TryClick(HudPanelTestObject.button_continueNarrative, 2f));
        }

        /// <summary>
        /// Recruits the first survivor through the broadcast tower, claims, checks the follow-up
        /// dialogue line, then checks that power rose. The objective is opened without any text
        /// assertion.
        /// </summary>
        [Automation("NewAccount")]
        [TestRails(1351)]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        public IEnumerator NewAccount_Objective_RecruitSurvivor_CanComplete() {
            // Store value to check power change after completing objective and pickup.
            string player_power = HudPanelTestObject.gui_playerPower.text;

            // Activate Obj: recruit survivor.
            yield return StartCoroutine(SelectNextObjective("Recruit Survivor", string.Empty));

            // Recruit a survivor.
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                // Fallback: selects the broadcast tower directly when the generic action button
                // that starts recruiting is not showing.
                BlueprintBaseTestObject.button_click_broadcastTower();
            }
            // The generic action button on the broadcast tower panel opens the recruit panel used
            // by the next clicks.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_genericActionButton, "Could not select Recruit Survivors button for Broadcast Tower base panel."));
            // Always takes the first recruit level, but a random survivor from the choices
            // offered, so two runs may recruit different survivors. Nothing later depends on which
            // one was picked.
            yield return StartCoroutine(Q.driver.Click(RecruitPanelTestObject.buttons_recruitLevels.First<GameObject>(), "Could not select recruit option for low-level survivors."));
            yield return StartCoroutine(Q.driver.Click(RecruitPanelTestObject.buttons_survivorChoices.Random(), "Could not select recruit option for low-level survivors."));
            // Recruit is pressed only after both the level and the survivor have been chosen.
            yield return StartCoroutine(Q.driver.Click(RecruitPanelTestObject.button_recruit, "Could not select recruit button for selected survivor."));
            // The details panel and then the roster are closed in that order, returning to the
            // base view before the claim poll opens the objective panel.
            yield return StartCoroutine(Q.driver.Click(SurvivorsDetailsPanelTestObject.button_close, "Could not close details panel for newly recruited survivor."));
            yield return StartCoroutine(Q.driver.Click(SurvivorsRosterPanelTestObject.button_close, "Could not close Survivor Roster panel to return to base blueprint view."));

            // Pickup reward and progress to next objective.
            yield return StartCoroutine(SelectNextObjective("Recruit Survivor", string.Empty, true));

            // Assert Talk Sequence: Recruited second survivor (dialogue with Amira).
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "You and I have been out here longer", "Dialogue where Amira comments on new survivor's inexperience does not appear or has unexpected text."));
            // A single dialogue line follows, advanced with a 2-second TryClick.
            yield return StartCoroutine(Q.driver.TryClick(HudPanelTestObject.button_continueNarrative, 2f));

            // Assert power increased after completing objective and claiming reward.
            Q.assert.IsTrue(int.Parse(HudPanelTestObject.gui_playerPower.text) > int.Parse(player_power), "Power level did not increase after completing and claiming reward for objective.");

            // Reports the recruit test case as passed after the power comparison.
            Q.assert.MarkTestRailsTestCase(true, 2556923);
            yield return null;
        }

        /// <summary>
        /// Runs a level one mission to completion. It taps a mission node, launches with a full
        /// party, waits for the march, claims, and checks the dialogue that follows. The heal test
        /// further down relies on this mission leaving an injured survivor.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        [TestRails(1351)]
        public IEnumerator NewAccount_Objective_LevelOneMission_CanComplete() {
            // Activate Obj: killed three walkers to scavenge resources.
            yield return StartCoroutine(SelectNextObjective("complete level one mission"));

            // Grab the last available tile in the list because this node is the top one on the map.
            GameObject missionNode = NodeTileTestObject.GetAllCameraVisibleMissionNodesOfLevel(1).Last<GameObject>();

            // Tap on a level one mission node.
            yield return StartCoroutine(Q.driver.TapNode(missionNode));

            // Verify that the mission opens and launch the mission.
            Q.assert.IsActiveVisibleAndInteractable(NodePanelTestObject.button_mission, "Mission launch panel did not appear after tapping mission node.");
            // The mission button is asserted visible first, so a node panel that did not open
            // fails with its own message before this click.
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_mission, "Could not accept Level 1 mission view button."));
            // Party slots are filled before Launch is pressed, so the mission launches with as
            // many survivors as the helper assigns.
            yield return StartCoroutine(Q.help.FillSurvivorPartySlotsToMax());
            // After launch, the march-progress HUD icon is the only evidence checked that the
            // mission started.
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_launch, "Could not accept Level 1 launch mission button."));

            // Assert Mission started by checking that the march progress button appears.
            Q.assert.IsActiveVisibleAndInteractable(HudPanelTestObject.button_marchProgress, "March progress HUD icons did not appear after beginning a Level 1 Mission.");

            // Wait to complete first level one mission.
            yield return StartCoroutine(ForceObjectiveStatusUpdate());

            // Assert claim button is visible after completing level one mission.
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, String.Format("Could not select narrative objective icon button.")));
            // ForceObjectiveStatusUpdate above waits about five seconds in total. The Claim button
            // must be visible right after that, before the claim poll, or this assertion fails.
            Q.assert.IsTrue(Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.button_objectiveClaim), "Claim button is not visible after completing first Level 1 Mission.");

            // Claim and advance objective
            yield return StartCoroutine(SelectNextObjective("complete level one mission", string.Empty, true));

            // Assert Talk Sequence: First level one mission with injuries (dialogue with Amira).
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "Between the horde and all these new people", "Dialogue where Amira comments on injured survivors after first Level 1 Mission does not appear."));
            // The dialogue line is advanced with a 2-second TryClick rather than a 30-second
            // Click.
            yield return StartCoroutine(Q.driver.TryClick(HudPanelTestObject.button_continueNarrative, 2f));

            // Reports the level one mission test case as passed.
            Q.assert.MarkTestRailsTestCase(true, 2556930);
            yield return null;
        }

        /// <summary>
        /// Builds the infirmary from the plot selector. The fallback here checks whether the
        /// infirmary plot option is showing, not a Build button, and no header check is made.
        /// </summary>
        [Automation("NewAccount")]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        public IEnumerator NewAccount_Objective_Infirmary_CanBuild() {
            // Assert Menu Objective: construct an infirmary
            yield return StartCoroutine(SelectNextObjective("Infirmary"));

            // Build Obj: infirmary and advance objective.
            if (!Q.driver.IsActiveVisibleAndInteractable(PlotSelectorPanelTestObject.button_plotInfirmary)) {
                BlueprintBaseTestObject.button_click_infirmary();
            }
            // The infirmary plot option and then confirm are clicked, the same two steps as the
            // pallet builds.
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_plotInfirmary, "Could not select Infirmary option."));
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_confirm, "Could not confirm construction of Infirmary."));
            // Claim poll for the infirmary build.
            yield return StartCoroutine(SelectNextObjective("Infirmary", string.Empty, true));
        }

        /// <summary>
        /// Heals one survivor at the infirmary and claims. It needs an injured survivor, which the
        /// level one mission test is expected to have left.
        /// </summary>
        [Automation("NewAccount")]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [TestRails(1351)]
        // If player was injured in the first Level 1 Mission, they can complete this fairly easily.
        // If player completes additional missions, they can complete this objective.
        // Else, the queue will timeout waiting for the objective to complete.
        public IEnumerator NewAccount_Objective_HealSurvivor_CanComplete() {
            // Activate Obj: healed a survivor
            yield return StartCoroutine(SelectNextObjective("heal survivor", "complete healing a survivor"));

            // Heal a survivor
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_infirmary();
            }
            // The generic action button on the infirmary panel opens the list of survivors that
            // can be healed.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_genericActionButton, "Could not select Recruit Survivors button for Infirmary base panel."));
            // The Any check turns an empty survivor list into an explanatory failure, ahead of the
            // First call on the next line.
            Q.assert.IsTrue(WellnessDetailsPanelTestObject.buttons_survivor.Any<GameObject>(), "No injured survivors were available to heal. If the first Level One mission objective did not finish properly, this likely was caused by that failure. Otherwise, it is a bug.");
            // Always heals the first listed survivor.
            yield return StartCoroutine(Q.driver.Click(WellnessDetailsPanelTestObject.buttons_survivor.First<GameObject>(), "Could not select survivor to heal."));
            // The heal button is pressed before the claim poll starts.
            yield return StartCoroutine(Q.driver.Click(WellnessDetailsPanelTestObject.button_heal, "Could not select heal button for selected survivor."));

            // Continue to next objective
            yield return StartCoroutine(SelectNextObjective("heal survivor", string.Empty, true));

            // Assert Talk Sequence: Healed injured Walker (dialogue with Amira)
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "I taught you how to handle a gun", "Dialogue where Amira comments on injured survivors after first Level 1 Mission does not appear."));

            // Reports the heal test case as passed once the dialogue line has appeared.
            Q.assert.MarkTestRailsTestCase(true, 2556925);
            yield return null;
        }

        /// <summary>
        /// Builds the range from the plot selector, with the same plot-option fallback as the
        /// infirmary.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_Range_CanBuild() {
            // Assert Menu Objective: construct a range
            yield return StartCoroutine(SelectNextObjective("Range"));

            // Build Obj: range and advance objective.
            if (!Q.driver.IsActiveVisibleAndInteractable(PlotSelectorPanelTestObject.button_plotRange)) {
                BlueprintBaseTestObject.button_click_range();
            }
            // Range option and confirm are clicked in order, then the build is claimed.
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_plotRange, "Could not select Range option."));
            yield return StartCoroutine(Q.driver.Click(PlotSelectorPanelTestObject.button_confirm, "Could not confirm construction of Range."));
            yield return StartCoroutine(SelectNextObjective("Range", string.Empty, true));
        }

        /// <summary>
        /// Trains one survivor at the range, claims, then plays a five-line dialogue. The training
        /// list is read from WellnessDetailsPanelTestObject, and its heal button is the one pressed
        /// as Train.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        [TestRails(1351)]
        // If player was injured in the first Level 1 Mission, they can complete this fairly easily.
        // If player completes additional missions, they can complete this objective.
        // Else, the queue will timeout waiting for the objective to complete.
        public IEnumerator NewAccount_Objective_TrainSurvivor_CanComplete() {
            // Assert Menu Objective: trained a survivor
            yield return StartCoroutine(SelectNextObjective("train survivor", "complete training a survivor"));

            // Train a survivor
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_range();
            }
            // Fallback selection of the range runs only if the generic action button is not
            // already showing.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_genericActionButton, "Could not select Train Survivors button for Range base panel."));
            // Trains the first survivor listed.
            yield return StartCoroutine(Q.driver.Click(WellnessDetailsPanelTestObject.buttons_survivor.First<GameObject>(), "Could not select survivor to train."));
            yield return StartCoroutine(Q.driver.Click(WellnessDetailsPanelTestObject.button_heal, "Could not select Train button for selected survivor."));
            // After training, the objective icon is clicked only if it is showing, then Go To is
            // pressed.
            if (Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.button_narrativeObjective)) {
                yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, "Could not select the narrative objective button on HUD."));
            }
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_objectiveGoTo, "Could not select the narrative Go To button on HUD."));
            // The branch runs when the new-level label is not showing. It selects the range
            // directly and then reads that label, expecting "level 2" after lowercasing, so "Level
            // 2" and "LEVEL 2" both match.
            if (!Q.driver.IsActiveVisibleAndInteractable(LevelUpPanelTestObject.gui_newLevel)) { // Break off if previous update complete the objective.
                BlueprintBaseTestObject.button_click_range();
                Q.assert.IsTrue(LevelUpPanelTestObject.gui_newLevel.text.ToLower().Contains("level 2"), "Trained Level 1 survivor should be Level 2.");
            }
            // Skip is tried twice, each with a limit of 30, to step past up to two level-up
            // screens before claiming.
            yield return StartCoroutine(Q.driver.TryClick(LevelUpPanelTestObject.button_displaySkip, 30));
            yield return StartCoroutine(Q.driver.TryClick(LevelUpPanelTestObject.button_displaySkip, 30));

            // Pickup reward and progress to next objective.
            yield return StartCoroutine(SelectNextObjective("train survivor", string.Empty, true));

            // Assert Talk Sequence: Rick introduction with banter
            if (!Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.gui_leftPersonDialogueText)) {
                // If the dialogue has not started after the claim, a non-claim select with no
                // expected text is used to start it; the context string only labels failure
                // messages.
                yield return StartCoroutine(SelectNextObjective("Rick Grimes and Amira sequence", string.Empty));
            }
            // Five lines alternate left and right. Each wait uses the default timeout and each
            // continue click allows 30 seconds.
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "We meet again, Mister Grimes", "Dialogue where Amira greets Rick again does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "I could avoid it.", "Dialogue where Rick responds to Amira does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "We're growing too.", "Dialogue where Amira hopes to be helpful to Rick does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "We'll get to that later.", "Dialogue where Rick deflects Amira's response does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "The buildings we're squatting in", "Dialogue where Amira decides we should begin upgrading buildings does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));

            // Reports the training test case as passed after the last dialogue click.
            Q.assert.MarkTestRailsTestCase(true, 2556924);
            yield return null;
        }

        /// <summary>
        /// Upgrades headquarters. The fallback checks for the generic action button rather than
        /// Build before selecting headquarters directly, and the Build click that follows opens the
        /// upgrade panel.
        /// </summary>
        [TestRails(1351)]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_Headquarters_CanUpgrade() {
            // Activate upgrade headquarters objective
            yield return StartCoroutine(SelectNextObjective("Headquarters", "upgrade headquarters"));

            // Upgrade headquarters
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_headquarters();
            }
            // Build opens the headquarters upgrade panel whose header is checked next.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select upgrade Headquarters button."));
            // Contains on "Upgrade Headquarters", so a panel for another building fails before the
            // timed build is started.
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Headquarters"), "Upgrade Panel does not say UPGRADE HEADQUARTERS.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Advance Objective
            yield return StartCoroutine(SelectNextObjective("Headquarters", string.Empty, true));

            // Reports the headquarters upgrade test case as passed after the claim poll.
            Q.assert.MarkTestRailsTestCase(true, 2556922);
            yield return null;
        }

        /// <summary>
        /// Upgrades the warehouse. There is no fallback building click, so the test depends on Go
        /// To leaving the warehouse's Build button on screen.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_Warehouse_CanUpgrade() {
            // Activate Obj: warehouse Level 1->2
            yield return StartCoroutine(SelectNextObjective("Warehouse", "upgrade warehouse"));

            // Complete objective: Upgrade warehouse
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select upgrade Warehouse button."));
            // Header check for the warehouse upgrade panel.
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Warehouse"), "Upgrade Panel does not say UPGRADE WAREHOUSE.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Claim poll for the warehouse upgrade.
            yield return StartCoroutine(SelectNextObjective("Warehouse", string.Empty, true));
        }

        /// <summary>
        /// Upgrades the food pallet, checking the objective text "upgrade food pallet" first.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_FoodPallet_CanUpgrade() {
            // Activate Obj: food pallet
            yield return StartCoroutine(SelectNextObjective("food pallet", "upgrade food pallet"));

            // Test Obj: food pallet upgrades
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                // Index 0 selects the first food pallet entry for the fallback.
                BlueprintBaseTestObject.button_click_foodPallet(0);
            }
            // Build opens the upgrade panel for the selected pallet.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select upgrade food pallet button."));
            // Header must contain "Upgrade Food Pallet" before the timed build is attempted.
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Food Pallet"), "Upgrade Panel does not say UPGRADE FOOD PALLET.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Advance Obj
            yield return StartCoroutine(SelectNextObjective("food pallet", string.Empty, true));
        }

        /// <summary>
        /// Upgrades the salvage pallet; the fallback selects it through button_click_scrapPallet
        /// with index 0.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_SalvagePallet_CanUpgrade() {
            // Activate Obj: salvage pallet
            yield return StartCoroutine(SelectNextObjective("salvage pallet", "upgrade salvage pallet"));

            // Complete Obj: salvage pallet
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_scrapPallet(0);
            }
            // Build then header check, as in the other upgrade tests.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select upgrade salvage pallet button."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Salvage Pallet"), "Upgrade Panel does not say UPGRADE SALVAGE PALLET.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));
            // Claim poll for the salvage pallet upgrade.
            yield return StartCoroutine(SelectNextObjective("salvage pallet", string.Empty, true));
        }

        /// <summary>
        /// Opens the blueprint base view first, then upgrades the broadcast tower and claims. This
        /// is the only upgrade test that opens the base view itself before selecting the objective.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_BroadcastTower_CanUpgrade() {
            // Activate upgrade broadcast tower objective
            yield return StartCoroutine(Q.help.OpenBlueprintBaseViewIfNotAlreadyOpen());
            // Objective text must read "upgrade broadcast tower" once lowercased.
            yield return StartCoroutine(SelectNextObjective("Broadcast Tower", "upgrade broadcast tower"));

            // Upgrade broadcast tower
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_broadcastTower();
            }
            // Build click for the broadcast tower upgrade panel.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select Upgrade button for Broadcast Tower base panel."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Broadcast Tower"), "Upgrade Panel does not say UPGRADE BROADCAST TOWER.");
            // Timed upgrade started without a failure message.
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Advance Objective
            yield return StartCoroutine(SelectNextObjective("Broadcast Tower", string.Empty, true));
        }

        /// <summary>
        /// Upgrades the survivor barracks with the same steps as the other upgrade tests.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_SurvivorBarracks_CanUpgrade() {
            // Activate Obj: barracks
            yield return StartCoroutine(SelectNextObjective("Survivor Barracks", "upgrade survivor barracks"));

            // Complete Obj: barracks
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_barracks();
            }
            // Build click, then the header check for "Upgrade Survivor Barracks".
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select Upgrade button for Barracks base panel."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Survivor Barracks"), "Upgrade Panel does not say UPGRADE SURVIVOR BARRACKS.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Advance Objective
            yield return StartCoroutine(SelectNextObjective("Survivor Barracks", string.Empty, true));
        }

        /// <summary>
        /// Upgrades the council chambers, claims, then plays the five-line dialogue that follows,
        /// starting it through a non-claim select if it has not opened by itself.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_CouncilChambers_CanUpgrade() {
            // Activate Obj: council chambers
            yield return StartCoroutine(SelectNextObjective("Council Chambers", "upgrade council chambers"));

            // Test Obj: upgrade council chambers
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_councilChambers();
            }
            // Build click opens the council chambers upgrade panel.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select Upgrade button for Council Chambers base panel."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Council Chambers"), "Upgrade Panel does not say UPGRADE COUNCIL CHAMBERS.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Advance Objective
            yield return StartCoroutine(SelectNextObjective("Council Chambers", string.Empty, true));

            // Assert Talk Sequence: Carl Grimes introduction
            if (!Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.gui_leftPersonDialogueText)) {
                // A non-claim select with no expected text, used only to start the dialogue when
                // its left text element is not showing.
                yield return StartCoroutine(SelectNextObjective("Carl Grimes sequence"));
            }
            // Five lines alternate left and right, each followed by a 30-second continue click.
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "Cool radio tower", "Dialogue where Carl is introduced does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "Should you be out here alone?", "Dialogue where Amira responds to Carl does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "You don't look dangerous.", "Dialogue where Carl tells Amira she doesn't look dangerous does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "Maybe you could give us some tips", "Dialogue where Amira asks Carl for some tips does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "you should practice shooting more", "Dialogue where Carl agrees to give us some tips does not appear or has unexpected text."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
        }

        /// <summary>
        /// Trains a council member. The steps mirror the survivor training test, including the
        /// range fallback, the Go To press and the level 2 check.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_CouncilMember_CanTrain() {
            // Assert Menu Objective: trained a council member
            yield return StartCoroutine(SelectNextObjective("Council Chambers", "complete training a council member"));

            // Train a council member
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_range();
            }
            // The generic action button on the range panel opens the training list.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_genericActionButton, "Could not select Train Survivors button for Range base panel."));
            // Trains the first entry listed.
            yield return StartCoroutine(Q.driver.Click(WellnessDetailsPanelTestObject.buttons_survivor.First<GameObject>(), "Could not select council member to train."));
            yield return StartCoroutine(Q.driver.Click(WellnessDetailsPanelTestObject.button_heal, "Could not select Train button for selected council member."));
            if (Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.button_narrativeObjective)) {
                yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, "Could not select the narrative objective button on HUD."));
            }
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_objectiveGoTo, "Could not select the narrative Go To button on HUD."));
            // As in the survivor training test, this branch runs when the new-level label is not
            // showing, selects the range and reads the label for "level 2".
            if (!Q.driver.IsActiveVisibleAndInteractable(LevelUpPanelTestObject.gui_newLevel)) { // Break off if previous update complete the objective.
                BlueprintBaseTestObject.button_click_range();
                Q.assert.IsTrue(LevelUpPanelTestObject.gui_newLevel.text.ToLower().Contains("level 2"), "Trained Level 1 survivor should be Level 2.");
            }
            // Two skip attempts, each with a limit of 30, before the claim poll.
            yield return StartCoroutine(Q.driver.TryClick(LevelUpPanelTestObject.button_displaySkip, 30));
            yield return StartCoroutine(Q.driver.TryClick(LevelUpPanelTestObject.button_displaySkip, 30));

            // Pickup reward and progress to next objective.
            yield return StartCoroutine(SelectNextObjective("Council Chambers", string.Empty, true));
        }

        /// <summary>
        /// Upgrades the range, checking the objective text "upgrade range" first.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_Range_CanUpgrade() {
            // Activate Obj: range
            yield return StartCoroutine(SelectNextObjective("Range", "upgrade range"));

            // Complete Obj: upgrade range
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_range();
            }
            // Build, then the header check for "Upgrade Range".
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select upgrade Range button."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Range"), "Upgrade Panel does not say UPGRADE RANGE.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));

            // Advance Obj
            yield return StartCoroutine(SelectNextObjective("Range", string.Empty, true));
        }

        /// <summary>
        /// Upgrades the infirmary; this is the last upgrade in the objective sequence.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_Infirmary_CanUpgrade() {
            // Activate Obj: infirmary
            yield return StartCoroutine(SelectNextObjective("Infirmary", "upgrade infirmary"));

            // Complete Obj: infirmary
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_infirmary();
            }
            // Build, then the header check for "Upgrade Infirmary", before the timed upgrade and
            // the claim.
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_build, "Could not select upgrade Infirmary button."));
            Q.assert.IsTrue(UpgradeBuildingPanelTestObject.gui_headerText.text.Contains("Upgrade Infirmary"), "Upgrade Panel does not say UPGRADE INFIRMARY.");
            yield return StartCoroutine(Q.driver.TryClick(UpgradeBuildingPanelTestObject.button_buildTimed));
            yield return StartCoroutine(SelectNextObjective("Infirmary", string.Empty, true));
        }

        /// <summary>
        /// Carries Ignore with the reason given. Its body mirrors the first recruit test, adding
        /// one-second real-time pauses between picking the level, picking the survivor and pressing
        /// Recruit, and ends with a four-line dialogue.
        /// </summary>
        [Ignore("First recruit timeout has not completed.")]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Objective_RecruitThirdSurvivor_CanComplete() {
            // NOTE: Recruit 2 and 3 survivor look to be a duplicate objective.
            yield return StartCoroutine(SelectNextObjective("Recruit Third Survivor"));

            // Recruit a survivor.
            if (!Q.driver.IsActiveVisibleAndInteractable(BaseUIPanelTestObject.button_genericActionButton)) {
                BlueprintBaseTestObject.button_click_broadcastTower();
            }
            yield return StartCoroutine(Q.driver.Click(BaseUIPanelTestObject.button_genericActionButton, "Could not select Recruit Survivors button for Broadcast Tower base panel."));
            yield return StartCoroutine(Q.driver.Click(RecruitPanelTestObject.buttons_recruitLevels.First<GameObject>(), "Could not select recruit option for low-level survivors."));
            // One-second real-time pauses separate the recruit steps here, which the first recruit
            // test does not have.
            yield return StartCoroutine(Q.driver.WaitRealTime(1));
            yield return StartCoroutine(Q.driver.Click(RecruitPanelTestObject.buttons_survivorChoices.Random(), "Could not select recruit option for low-level survivors."));
            yield return StartCoroutine(Q.driver.WaitRealTime(1));
            yield return StartCoroutine(Q.driver.Click(RecruitPanelTestObject.button_recruit, "Could not select recruit button for selected survivor."));
            yield return StartCoroutine(Q.driver.Click(SurvivorsDetailsPanelTestObject.button_close, "Could not close details panel for newly recruited survivor."));
            yield return StartCoroutine(Q.driver.Click(SurvivorsRosterPanelTestObject.button_close, "Could not close Survivor Roster panel to return to base blueprint view."));
            // Claim poll for the third-survivor objective.
            yield return StartCoroutine(SelectNextObjective("Recruit Third Survivor", string.Empty, true));

            // Assert Talk Sequence: Carl want to go back to Alexandria - Reed's lab (first talk sequence with Reed)
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_leftPersonDialogueText, Condition.TextContains, "I should get back", "Dialogue where Carl says he should return to Alexandria does not appear."));
            // Three of the four lines in this dialogue are read from the right-hand text element
            // in a row.
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "Was that a joke?", "Dialogue where Amira responds to Carl does not appear"));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "I brought back more people.", "Dialogue where Amira monogues about survivors does not appear."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return StartCoroutine(Q.driver.WaitForCondition(HudPanelTestObject.gui_rightPersonDialogueText, Condition.TextContains, "I know its hard to know who to trust", "Dialogue where Amira continues to comment on survivors does not appear."));
            yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_continueNarrative, "Could not click story through dialogue.", 30f));
            yield return null;
        }
        #endregion

        #region Standalone Feature Tests

        /// <summary>
        /// Standalone scavenge test. It opens the map, taps the first active resource node,
        /// launches a scavenge with a full party and waits for the march. It also carries Ignore
        /// with a reason.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [TestRails(1351)]
        [Ignore("Issue occurs where scavenge return timer cannot be shortened.")]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_Resources_CanScavenge() {
            // Assert that a resource node opens the node panel and that launch button activates if values set.
            yield return StartCoroutine(Q.help.OpenMapViewIfNotAlreadyOpen());
            // First<GameObject> takes the first active resource node, so at least one must be
            // listed when this runs.
            yield return StartCoroutine(Q.driver.TapNode(NodeTileTestObject.ActiveResourceNodes().First<GameObject>()));

            // Open the scavenge option and launch.
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_scavenge, "Could not select Scavenge button on Node Panel after opening resource node."));
            // Party slots are filled after the scavenge option is chosen and before Launch.
            yield return StartCoroutine(Q.help.FillSurvivorPartySlotsToMax());
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_launch, "Could not accept Level 1 launch mission button."));

            // Assert Mission started by checking that the march progress button appears.
            Q.assert.IsActiveVisibleAndInteractable(HudPanelTestObject.button_marchProgress, "March progress HUD icons did not appear after beginning a Level 1 Mission.");

            // Wait for the scavenge march to complete.
            yield return StartCoroutine(ForceObjectiveStatusUpdate());
            // Reports the scavenge test case as passed after the wait.
            Q.assert.MarkTestRailsTestCase(true, 2556920);
            yield return null;
        }

        /// <summary>
        /// Standalone scout test against a random other player's base; it carries Ignore with a
        /// reason.
        /// </summary>
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [Automation("NewAccount")]
        [Ignore("Issue where not enough enemy base nodes exist nearby.")]
        [TestRails(1351)]
        public IEnumerator NewAccount_ScoutOpponent_CanComplete() {
            // Tap another player's base node and scout it.
            yield return StartCoroutine(Q.help.OpenMapViewIfNotAlreadyOpen());
            // A random non-player base node is tapped, so the target can differ between runs.
            yield return StartCoroutine(Q.driver.TapNode(NodeTileTestObject.random_nonPlayer_baseNode));
            // Scouting starts straight from the node panel. Unlike the attack and scavenge tests,
            // no party is filled and no Launch is pressed.
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_scoutBase, "Could not select another player's base node."));

            // Assert Mission started by checking that the march progress button appears.
            Q.assert.IsActiveVisibleAndInteractable(HudPanelTestObject.button_marchProgress, "March progress HUD icons did not appear after beginning a Level 1 Mission.");

            // Wait for the scout march to complete.
            yield return StartCoroutine(ForceObjectiveStatusUpdate());
        }

        /// <summary>
        /// Standalone attack test against a random other player's base; it carries Ignore with a
        /// reason.
        /// </summary>
        [Ignore("Issue where not enough enemy base nodes exist nearby.")]
        [AddTestFlags(TestFlag.TryCompleteAfterFail)]
        [TestRails(1351)]
        [Automation("NewAccount")]
        public IEnumerator NewAccount_AttackOpponent_CanComplete() {
            // Tap another player's base node and assert the attack option is available.
            yield return StartCoroutine(Q.help.OpenMapViewIfNotAlreadyOpen());
            // A random non-player base node is tapped, as in the scout test.
            yield return StartCoroutine(Q.driver.TapNode(NodeTileTestObject.random_nonPlayer_baseNode));
            // The attack option must be visible before it is clicked; its failure message refers
            // to selecting the base node.
            Q.assert.IsTrue(Q.driver.IsActiveVisibleAndInteractable(NodePanelTestObject.button_attackBase), "Could not select another player's base node.");

            // Launch the attack.
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_attackBase, "Could not attack another player's base."));
            // The confirmation popup is accepted only when it is showing, so the test proceeds the
            // same way whether or not the popup appears.
            if (Q.driver.IsActiveVisibleAndInteractable(ConfirmationPopupPanelTestObject.button_bigConfirm)) {
                yield return StartCoroutine(Q.driver.Click(ConfirmationPopupPanelTestObject.button_bigConfirm, "Could not confirm end to cease fire."));
            }
            // Party slots are filled after any confirmation and before Launch.
            yield return StartCoroutine(Q.help.FillSurvivorPartySlotsToMax());
            yield return StartCoroutine(Q.driver.Click(NodePanelTestObject.button_launch, "Could not accept scout launch mission button."));

            // Assert Mission started by checking that the march progress button appears.
            Q.assert.IsActiveVisibleAndInteractable(HudPanelTestObject.button_marchProgress, "March progress HUD icons did not appear after beginning a Level 1 Mission.");

            // Wait for the attack march to complete.
            yield return StartCoroutine(ForceObjectiveStatusUpdate());
        }

        #endregion

        /// <summary>
        /// TearDown acts only when all three conditions hold: the test failed, its lowercased name
        /// contains "_objective_", and no claim succeeded. For example,
        /// "NewAccount_Objective_Range_CanBuild" lowercases to a match, while
        /// "NewAccount_Resources_CanScavenge" does not, so standalone tests never trigger this
        /// recovery.
        /// </summary>
        [TearDown]
        public IEnumerator TearDown() {
            // The conditions are joined with &&, so the name is only read when the test failed,
            // and the flag only when the name matched.
            if (AutomationMaster.CurrentTestContext.isSuccess == false &&
                AutomationMaster.CurrentTestContext.testName.ToLower().Contains("_objective_") &&
                CurrentObjectiveComplete == false) {
                // Console Command Backup
                UnityConsoleBroker.SendCommand("obj_nxt", string.Empty);

                // Fail-safe for objective completion after a failure. Continues main queue operations.
                yield return StartCoroutine(SelectNextObjective(String.Format("Cleaning up after objective test failure [{0}]", AutomationMaster.CurrentTestContext.testName)));
                // The "obj_nxt" console command is sent first. The non-claim select then presses
                // Go To for the current objective, with the test name in its context for failure
                // messages, and leftover popups are cleared so the next SetUp starts from the HUD.
                yield return StartCoroutine(Q.help.DismissAnyOpenPopupsOrDialogueOnSetup());
            }
            // When the conditions are not met, TearDown does nothing but yield one frame.
            yield return null;
        }

        /// <summary>
        /// Opens the HUD objective panel and either follows the current objective (claim false) or
        /// polls until its reward can be claimed (claim true). context only appears in failure
        /// messages. assertObjTextAllLowercase must be lowercase, because the panel text is
        /// lowercased before the Contains check; an empty value skips that check. In claim mode the
        /// expected text is never checked.
        /// </summary>
        IEnumerator SelectNextObjective(string context, string assertObjTextAllLowercase = "", bool claim = false) {
            // Claim mode is the only path that can set CurrentObjectiveComplete.
            if (claim) {
                // Claim will loop 15 seconds for triggers that take longer to be complete and claimable upon "Go To".
                int timeout = 15;
                // timeout counts loop passes, not seconds. With timer starting at 0 and the loop
                // running while timer <= 15, there are up to 16 passes, each with at least a
                // one-second wait plus click time.
                int timer = 0;
                bool notSuccessful = true;
                // The loop ends on the first successful claim or after the last pass. Running out
                // of passes asserts nothing and leaves CurrentObjectiveComplete false.
                while (notSuccessful && timer <= timeout) {
                    // The icon is clicked only when the description is hidden, so a panel that is
                    // already open is left as it is.
                    if (!Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.gui_narrativeObjectiveDescription)) {
                        yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, String.Format("Could not select narrative objective icon button to '{0}'.", context)));
                    }

                    // Go To is pressed on any pass where it shows, before the Claim check, so a
                    // single pass can both press Go To and claim if Claim is visible right
                    // afterwards.
                    if (Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.button_objectiveGoTo)) {
                        yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_objectiveGoTo, String.Format("Could not activate Go To button for '{0}' from Objective menu.", context)));
                    }

                    // Claim is checked on every pass; until it shows, the pass just waits and
                    // counts.
                    if (Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.button_objectiveClaim)) {
                        yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_objectiveClaim, String.Format("Could not select narrative objective claim button for objective '{0}'.", context)));
                        // The flag and the loop exit are set only here, so
                        // CurrentObjectiveComplete is true only after a Claim click in this test.
                        notSuccessful = false;
                        CurrentObjectiveComplete = true;
                        // A 2.5-second pause follows a claim, and the one-second wait below still
                        // runs, so a claim on the first pass returns after about 3.5 seconds of
                        // waiting.
                        yield return StartCoroutine(Q.driver.WaitRealTime(2.5f));
                    }

                    // Every pass, including the successful one, waits one second before the
                    // counter goes up; without this wait the 16 passes would run with no spacing
                    // between them.
                    yield return StartCoroutine(Q.driver.WaitRealTime(1));
                    timer++;
                }

            }
            else {
                // Non-claim path: a one-second pause comes before the panel is checked or opened.
                yield return StartCoroutine(Q.driver.WaitRealTime(1));
                if (!Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.gui_narrativeObjectiveDescription)) {
                    yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, String.Format("Could not select narrative objective icon button to '{0}'.", context)));
                }
                if (!string.IsNullOrEmpty(assertObjTextAllLowercase)) {
                    // Lowercases the description and turns line breaks into spaces before
                    // matching, so a description wrapped as "Construct Food\nPallet" matches
                    // "construct food pallet".
                    Q.assert.IsTrue(HudPanelTestObject.gui_narrativeObjectiveDescription.text.ToLower().Replace("\n", " ").Contains(assertObjTextAllLowercase), String.Format("Player is not instructed to '{0}' for their next objective.", assertObjTextAllLowercase));
                }
                if (Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.button_objectiveClaim)) {
                    // A visible Claim button here means the objective is already finished. This
                    // path expects to follow the objective with Go To, so it fails instead.
                    Q.assert.Fail("Expected Go To button to be visible in Objective float text box. However, the Claim button is visible instead.");
                }
                else {
                    // The description check is repeated before Go To, and the icon is clicked
                    // again if the panel is no longer open.
                    if (!Q.driver.IsActiveVisibleAndInteractable(HudPanelTestObject.gui_narrativeObjectiveDescription)) {
                        yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_narrativeObjective, String.Format("Could not select narrative objective icon button to '{0}'.", context)));
                    }
                    // Go To uses Click, so its absence fails with the context in the message,
                    // unlike in claim mode where Go To is optional.
                    yield return StartCoroutine(Q.driver.Click(HudPanelTestObject.button_objectiveGoTo, String.Format("Could not activate Go To button for '{0}' from Objective menu.", context)));
                }
                // A final one-second pause, so the non-claim path takes at least two seconds of
                // real time.
                yield return StartCoroutine(Q.driver.WaitRealTime(1));
            }
        }

        /// <summary>
        /// Waits 2.5 seconds of real time, calls ObjectiveMessages.GetObjectiveChainStatus with two
        /// null arguments, then waits another 2.5 seconds, five seconds in all. The mission,
        /// scavenge, scout and attack tests call it after a march starts.
        /// </summary>
        public IEnumerator ForceObjectiveStatusUpdate() {
            yield return StartCoroutine(Q.driver.WaitRealTime(2.5f));
            // The call is not yielded; the following 2.5-second wait is the only pause after it
            // before the caller reads the HUD.
            ObjectiveMessages.GetObjectiveChainStatus(null, null);
            yield return StartCoroutine(Q.driver.WaitRealTime(2.5f));
        }
    }
}
