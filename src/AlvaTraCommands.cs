/*
 * A Unity component that registers developer console commands with the Wenzil console database,
 * runs them one at a time from script text assets, and toggles the console on a three-finger
 * swipe. Start registers every command and enables the gesture check in Update.
 * OnEntitlementsUpdated, when called, re-registers or clears the commands based on the account's
 * admin status. Scripts advance line by line through coroutines, replacing {n} with script
 * arguments and {name} with variables set by ":name = value" lines, and each line waits while
 * asynchCommandInProcess is true. A log callback keeps the latest exception for LAST-ERROR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreRia;
using UnityEngine;
using Wenzil.Console;
using TMPro;

/// <summary>
/// Unity's RequireComponent keeps a Wenzil Console component on the same GameObject as this one.
/// </summary>
[RequireComponent(typeof(Wenzil.Console.Console))]
public class AlvaTraCommands : MonoBehaviour
{
    /// <summary>
    /// Reference to the Console UI.
    /// </summary>
    public ConsoleUI UI;

    /// <summary>
    /// Indicates there is an asynch command!  Do not allow lines to continue until finished
    /// </summary>
    public bool asynchCommandInProcess = false;

    /// <summary>
    /// Current value table
    /// </summary>
    private Dictionary<string, string> variables = new Dictionary<string, string>();

    /// <summary>
    /// Message and stack trace of the most recent exception log, written by OnHandleLogCallback;
    /// both stay null until the first exception.
    /// </summary>
    private string _lastError;
    private string _lastErrorStack;
    /// <summary>
    /// Gates the touch gesture in Update. It is false until Start runs, and afterwards follows the
    /// admin entitlement check.
    /// </summary>
    private bool _canOpen;

    /// <summary>
    /// Lines of the script being run, or null when no script is active. Calling SCRIPT again
    /// replaces these lines and the index that a running line chain reads from.
    /// </summary>
    private string[] scriptLines = null;

    /// <summary>
    /// Index of the next script line to read. It is advanced before that line's coroutine starts,
    /// so a nested read moves on to the following line.
    /// </summary>
    private int scriptLineIndex = 0;

    /// <summary>
    /// Fifty channel names, test_channel_1 through test_channel_50, for the TEST_PUBNUB subscribe
    /// test.
    /// </summary>
    private List<string> channelStrings = Enumerable.Range (1, 50)
                                                    .Select (x => "test_channel_" + x)
                                                    .ToList ();

    /// <summary>
    /// Rebuilds the whole command table, then stamps the build revision into the console UI, so UI
    /// must be assigned before this runs.
    /// </summary>
    private void RegisterAllCommands()
    {
        // Clear all commands first so that we don't lose context or end up with redundant commands
        ConsoleCommandsDatabase.ClearAll();

        ConsoleCommandsDatabase.RegisterCommand("ADID", "Show the device advertising ID if availbale.",
            "ADID", ShowAdvertisingIdentifier);
        // An array registers one handler under every name it holds, so CLEAR-CACHE and CC run the
        // same method.
        ConsoleCommandsDatabase.RegisterCommand(new string[] { "CLEAR-CACHE", "CC" }, "Clears the cached asset bundles on disk", "CLEAR-CACHE", ClearCache);
        ConsoleCommandsDatabase.RegisterCommand("CONFIG", "Manipulate config values.", "CONFIG [list | get <name> | set <name> <value> | reset [name] | usefile [filename]]", ConfigCommand);

        ConsoleCommandsDatabase.RegisterCommand("DBID", "Show current player DBID",
            "DBID", ShowDBID);

        ConsoleCommandsDatabase.RegisterCommand("ECHO", "Repeat message to console.", "ECHO <message>", Echo);
        ConsoleCommandsDatabase.RegisterCommand("HELP", "Displays help information for the given command.", "HELP [command]", Help);
        ConsoleCommandsDatabase.RegisterCommand("HAMMER", "Hammer asset bundle loads and unloads", "HAMMER [bundle [asset]]", AssetHammer);

        ConsoleCommandsDatabase.RegisterCommand(new string[] { "LAST-ERROR", "LE" }, "Prints the last exception to the console", "LAST-ERROR", PrintLastError);
        ConsoleCommandsDatabase.RegisterCommand("LOGIN_ACCOUNT", "Log in to the DBID designated by the given username and password", "LOGIN_ACCOUNT <email> <password>", LoginAccount);
        ConsoleCommandsDatabase.RegisterCommand("REGISTER_ACCOUNT", "Registers this DBID with the given username and password", "REGISTER_ACCOUNT <email> <password>", RegisterAccount);

        ConsoleCommandsDatabase.RegisterCommand("SCRIPT", "Executes a script of AlvaTraCommands", "SCRIPT <filename>", RunScript);
        ConsoleCommandsDatabase.RegisterCommand("TEST_IAP", "Invokes the real money transaction flow to purchase the given item_symbol.", "TEST_IAP <symbol>", TestIAP);

        ConsoleCommandsDatabase.RegisterCommand("TEXTURES", "Lists (some of) the textures in memory", "TEXTURES", ListTextures);
        ConsoleCommandsDatabase.RegisterCommand("TOGGLE_GUI", "Disable/enable the GUI for performance testing reasons", "TOGGLE_GUI", ToggleGUI);
        ConsoleCommandsDatabase.RegisterCommand("DESTROY_GUI", "Destory the gui forever", "DESTROY_GUI", DestroyGUI);
        ConsoleCommandsDatabase.RegisterCommand("GCCOLLECT", "Do a GC Collect and Unload Unused Assets", "GCCOLLECT", GCCollect);

        ConsoleCommandsDatabase.RegisterCommand("ASSETBUNDLES_SHOW", "Show all asset bundles loaded up until this point", "ASSETBUNDLES_SHOW", AssetBundlesShow);
        ConsoleCommandsDatabase.RegisterCommand("ASSETBUNDLES_CLEAR", "Clear loaded asset bundle list", "ASSETBUNDLES_CLEAR", AssetBundlesClear);
        ConsoleCommandsDatabase.RegisterCommand("ACTIVE_CAMERAS", "List active cameras.", "ACTIVE_CAMERAS", ActiveCameras);

        ConsoleCommandsDatabase.RegisterCommand("INSPECTOR", "Brings up a debug hierarchy/inspector window", "INSPECTOR", Inspector);

        ConsoleCommandsDatabase.RegisterCommand (new string[]{"TIMESCALE", "TS"}, "Sets the current timescale", "TIMESCALE <value> | variable", Timescale);

        ConsoleCommandsDatabase.RegisterCommand("PRINTLOADINGSTATE", "Print the asset bundle loading state", "PRINTLOADINGSTATE", PrintLoadingState);

        ConsoleCommandsDatabase.RegisterCommand(new string[] { "RESET", "VEGAS" }, "Clear the access token and start with a fresh account", "RESET", ResetAccount);
        ConsoleCommandsDatabase.RegisterCommand(new string[] { "CONSOLE-FONT", "CF" }, "Set the console font", "CF value", ConsoleFont);

        ConsoleCommandsDatabase.RegisterCommand("GOALSTATUS", "Print goal manager status", "GOALSTATUS", PrintGoalStatus);
        ConsoleCommandsDatabase.RegisterCommand(new string[] { "RUNTEST", "RT" }, "Debug payments state.", "R[UNTES]T <category/test>", RunTest);
        ConsoleCommandsDatabase.RegisterCommand(new string[] { "AUTOMATION_REQUEST", "AR" }, "Request value from automation framework.", "COMMAND <COMMAND> <OPTIONAL_VALUE>", ReturnAutomationRequest);
        ConsoleCommandsDatabase.RegisterCommand("TEST_PUBNUB", "Test Pub Nub Operation For Profiling", "TEST_PUBNUB [subscribe | unsubscribe]", TestPubNubCommand);
        ConsoleCommandsDatabase.RegisterCommand("deeplink", "Show deep link url used to open app", "deeplink", DeepLinkValue);
        // For example, revision 1234 shows as "Build 1234".
        UI.versionInfo = string.Format("Build {0}", BuildVersion.Revision);
    }
    /// <summary>
    /// Registration happens in Start instead of Awake, so UI is set up first, and the gesture is
    /// enabled only after that.
    /// </summary>
    void Start()
    {
        RegisterAllCommands();
        _canOpen = true;
    }

    void OnEnable()
    {
        // Subscribes only while enabled; OnDisable removes the handler, so a disabled component
        // does not keep recording errors.
        Application.logMessageReceived += OnHandleLogCallback;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= OnHandleLogCallback;
    }

    /// <summary>
    /// Only LogType.Exception is kept, and each new exception overwrites the one before it.
    /// </summary>
    void OnHandleLogCallback(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            _lastError = logString;
            _lastErrorStack = stackTrace;
        }
    }

    /// <summary>
    /// A non-admin account loses every command, HELP included, and the swipe gesture stops opening
    /// the console until admin rights return.
    /// </summary>
    void OnEntitlementsUpdated()
    {
        _canOpen = Account.Instance.HasAdmin();
        if (_canOpen)
        {
            RegisterAllCommands();
        }
        else
        {
            ConsoleCommandsDatabase.ClearAll();
        }
    }

    #region Console Commands

    /// <summary>
    /// Returns only a fixed message and reads no bundle state. ASSETBUNDLES_CLEAR does the same.
    /// </summary>
    private static string AssetBundlesShow(params string[] args)
    {
        return "Asset Bundle Spew is not on";
    }

    private static string PrintGoalStatus(params string[] args)
    {
        // The goal manager does its own printing, so the empty return adds no extra console line.
        SingletonMonoBehaviour<TalreRia.GoalManager, CreateOnRequest>.instance.PrintAuditState();

        return string.Empty;
    }

    /// <summary>
    /// Works as a toggle. An existing debugger singleton is destroyed at once; otherwise a new
    /// GameObject gets the component.
    /// </summary>
    private static string Inspector(params string[] args)
    {
        string instanceSingletonName = "HierarchyDebugger";
        if ( SingletonMonoBehaviour<HierarchyDebugger,CreateOnRequest>.exists ) {
            DestroyImmediate( SingletonMonoBehaviour<HierarchyDebugger,CreateOnRequest>.instance.gameObject );
        } else {
            GameObject newGameObject = new GameObject( instanceSingletonName );
            newGameObject.AddComponent<HierarchyDebugger>();
        }      
        return string.Empty;
    }

    /// <summary>
    /// Creates a new guest token, saves it, then sends the player login message. The UI stays
    /// locked until the success or failure callback unlocks it. The returned text does not depend
    /// on how those callbacks turn out.
    /// </summary>
    private static string ResetAccount(params string[] args)
    {
        AccountAuthService authService = new AccountAuthService(Config.GetString("platform"), Config.GetString("client_id"));

        UIMgr.Instance.IsUILocked = true;   
            authService.ProvisionGuest(
            delegate (AccessToken token)
            {
                AccessToken.SaveInstance(token);

                LoginMessages.Player(
                    delegate(NetMsg.Response response)
                    {
                        UIMgr.Instance.IsUILocked = false;
                        ErrorPanel.DoStandardError("Account Switched", "Your account has been changed, please quit the application and restart.", null, null);
                    },
                    delegate(NetMsg.Response response) {
                        UIMgr.Instance.IsUILocked = false;
                        ErrorPanel.DoStandardErrorUnlockUI(response);
                    });
            },
            delegate(NetMsg.Response response)
            {
                UIMgr.Instance.IsUILocked = false;
                ErrorPanel.DoStandardErrorUnlockUI(response);
            });

        return "Access Token Cleared. Please exit and restart the app.";
    }

    /// <summary>
    /// The identifier comes back through a callback that logs it, so the command itself returns
    /// nothing to print.
    /// </summary>
    private static string ShowAdvertisingIdentifier(params string[] args) {
        SingletonMonoBehaviour<AdvertisingIdentifierService, CreateOnRequest>.instance.GetIdentifier( delegate( AdvertisingIdentifier adid ) {
            Wenzil.Console.Console.Log( string.Format( "ADID = {0}: {1}", adid.Provider, adid.Value ) );
        } );

        return string.Empty;
    }

    private static string ShowDBID(params string[] args)
    {
        return Account.Instance.dbid.ToString();
    }

    private static string PrintLoadingState( params string[] args )
    {
        // Returns the asset bundle manager's own loading-state report as the console output.
        return SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.PrintLoadingState();
    }

    private static string AssetBundlesClear(params string[] args)
    {
        return "Asset Bundle Spew is not on";
    }

    /// <summary>
    /// Cached "/UIRoot" root object, shared by DestroyGUI and TOGGLE_GUI. GameObject.Find does not
    /// return inactive objects, so this cache is what lets TOGGLE_GUI reactivate the root after
    /// hiding it.
    /// </summary>
    private static GameObject guiRoot = null;

    /// <summary>
    /// After DestroyImmediate, Unity's overloaded null check treats the cached reference as null,
    /// so a later call looks the root up again.
    /// </summary>
    private static string DestroyGUI(params string[] args)
    {
        if ( guiRoot == null ) {
            guiRoot = GameObject.Find( "/UIRoot" );
        }
        
        DestroyImmediate( guiRoot.gameObject );
        return "sucker";
    }

    /// <summary>
    /// Runs a managed garbage collection, then asks Unity to unload assets that are no longer
    /// referenced. The unload runs as an operation that this method does not wait for.
    /// </summary>
    private static string GCCollect(params string[] args)
    {
        GC.Collect();
        Resources.UnloadUnusedAssets();
        return string.Empty;
    }

    /// <summary>
    /// Flips the root's own active flag. If no root is found, nothing happens.
    /// </summary>
    private string ToggleGUI(params string[] args)
    {
        if ( guiRoot == null ) {
            guiRoot = GameObject.Find( "/UIRoot" );
        }
        if (guiRoot != null)
        {
            guiRoot.SetActive(!guiRoot.activeSelf);
        }
        return string.Empty;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, and this loop keeps only enabled cameras.
    /// Each line gives the camera's name and its culling mask as an integer, and the same text also
    /// goes to the Unity log.
    /// </summary>
    private string ActiveCameras( params string[] args )
    {
        Camera[] cameras = FindObjectsOfType<Camera>();
        string output = string.Empty;
        for( int i = 0; i < cameras.Length; i++ )
        {
            if( cameras[ i ].enabled )
            {
                output += cameras[ i ].name + "    mask: " + cameras[ i ].cullingMask + "\n";
            }
        }
        Debug.Log( output );
        return output;
    }

    /// <summary>
    /// With no argument it shows the usage. For example, "TS 0.5" sets Time.timeScale to 0.5, and
    /// "TS abc" returns "unknown timescale".
    /// </summary>
    private string Timescale( params string[] args )
    {
        if ( args.Length < 1 ) {
            return Help( "TIMESCALE" );
        }

        float scale = 1f;
        // Stopping by name matches the string-based StartCoroutine below, so any new mode ends a
        // running random mode. This also happens when the argument is rejected.
        StopCoroutine( "VariableTimescale" );

        if ( args[0] == "variable" ) {
            StartCoroutine( "VariableTimescale" );
            return "variable timescale";
        } else if ( float.TryParse( args[0], out scale ) ) {
            Time.timeScale = scale;
            return "setting timescale to " + scale;
        }
        
        return "unknown timescale";
    }

    /// <summary>
    /// Each frame sets the scale to the square root of a random value from 0 to 20, so the scale
    /// ranges from 0 to about 4.47.
    /// </summary>
    private IEnumerator VariableTimescale() {
        while ( true ) {
            Time.timeScale = Mathf.Sqrt( UnityEngine.Random.Range( 0, 20f ) );
            yield return null;
        }
    }

    /// <summary>
    /// With no arguments the built-in bundle name is used. With only one argument, the asset name
    /// defaults to the bundle name.
    /// </summary>
    private string AssetHammer( params string[] args )
    {
        string bundle = args.Length >= 1 ? args[0] : "model_fed_galaxyclass_1701d";
        string asset = args.Length >= 2 ? args[1] : bundle;

        StartCoroutine( RunAssetHammer( bundle, asset ) );
        return string.Format( "starting asset hammer for {0} {1}", bundle, asset );
    }

    /// <summary>
    /// Loads, waits for completion, unloads and logs in an endless loop. It runs until the
    /// GameObject is deactivated or destroyed, and no command here stops it.
    /// </summary>
    private IEnumerator RunAssetHammer( string bundle, string asset )
    {
        while( true )
        {
            AssetBundleLoadAssetOperation op = SingletonMonoBehaviour<AssetBundleManager, CreateOnRequest>.instance.LoadAssetAsync( bundle, asset );
            while( op != null && !op.IsDone() )
            {
                yield return null;
            }

            UnityEngine.Object loadedAsset = op.GetAsset();
            op.Unload();
            Debug.Log( loadedAsset );
        }
    }

    /// <summary>
    /// Public and static so other commands can show usage by calling it, for example
    /// Help("CONFIG").
    /// </summary>
    public static string Help(params string[] args)
    {
        if (args.Length == 0)
        {
            // Listing all commands
            StringBuilder res = new StringBuilder();
            // Each listed line is "usage - description". Every line is also sent to the Unity log.
            res.AppendLine("Listing commands:");

            foreach (ConsoleCommand cc in ConsoleCommandsDatabase.AllCommands())
            {
                string line = string.Format("{0} - {1}\n", cc.usage, cc.description);
				Debug.Log(line);
                res.Append(line);
            }

            return res.ToString();
        }

        // Or only one
        string commandName = args[0].ToUpper();
        // The lookup name is uppercased first, so "help timescale" finds TIMESCALE.
        ConsoleCommand command;

        if (ConsoleCommandsDatabase.TryGetCommand(commandName, out command))
            return string.Format("Help information about {0}\n\tDescription: {1}\n\tUsage: {2}",
                commandName, command.description, command.usage);
        
        return string.Format("Cannot find help information about {0}. Are you sure it is a valid command?", commandName);
    }

    /// <summary>
    /// Logs the exception message directly and returns the stack trace, so the console shows both.
    /// </summary>
    private string PrintLastError(params string[] args)
    {
        if (_lastError == null)
        {
            return "no exceptions (yet)";
        }
        else
        {
			Wenzil.Console.Console.Log(_lastError);
            return _lastErrorStack;
        }
    }

    /// <summary>
    /// Uses only the first two arguments and ignores any others. The returned text appears right
    /// away, and the result is only logged later by the callbacks. A successful login saves the new
    /// token, which takes effect after a restart.
    /// </summary>
    private string LoginAccount(params string[] args)
    {
        if (args.Length < 2)
        {
            return "Requires both an email and a password.";
        }

        string email = args[0];
        string password = args[1];

        AccountAuthService authService = new AccountAuthService(Config.GetString("platform"), Config.GetString("client_id"));
        authService.LoginUser(email, password, delegate(AccessToken token) {
            AccessToken.SaveInstance(token);
            Debug.Log(string.Format("Successfully logged in as {0}. Please exit and restart the app.", email));
        },
        delegate(NetMsg.Response response) {
            Debug.Log(string.Format("There was an error trying to log in as user: {0} - {1}", email, response.rawRequest.text));
        });

        return "Logging in as user: " + email;
    }

    /// <summary>
    /// Sends a user update with the email and with the password in both password fields, authorised
    /// by the currently saved access token.
    /// </summary>
    private string RegisterAccount(params string[] args)
    {
        if( args.Length < 2 )
        {
            return "Requires both an email and a password.";
        }

        string email = args[0];
        string password = args[1];

        AccountAuthService authService = new AccountAuthService(Config.GetString("platform"), Config.GetString("client_id"));

        System.Collections.Specialized.NameValueCollection nvc = new System.Collections.Specialized.NameValueCollection();
        nvc.Add("email", email);
        nvc.Add("password.password1", password);
        nvc.Add("password.password2", password);
        TalreRia.UserUpdateRequest request = new TalreRia.UserUpdateRequest(nvc);
        // The success callback ignores the returned data and only logs a message.
        authService.PerformTokenRequest(request, TalreRia.AccessToken.TokenInstance, delegate(System.Collections.Generic.Dictionary<string, object> data) {
            Debug.Log(string.Format("Successfully registered user {0}.", email));
        },
        delegate(NetMsg.Response response) {
            Debug.Log(string.Format("There was an error trying to register user: {0} - {1}", email, response.rawRequest.text));
        });

        return "Registering user: " + email;
    }

    /// <summary>
    /// Exactly one argument is accepted. Success, failure, cancellation and delay each have their
    /// own callback, and each one only logs the outcome with the symbol.
    /// </summary>
    private string TestIAP(params string[] args) {
        if ( args.Length != 1 ) {
            return "Requires a single argument representing the symbol of the item to purchase.";
        }

        string symbol = args[0];
        PurchaseDelegate.startPurchase(this, symbol,
        delegate() {
            Debug.Log("Successfully purchased: " + symbol);
        },
        delegate(ErrorCode obj) {
            Debug.Log("Purchase failed: " + symbol);
        },
        delegate() {
            Debug.Log("Purchase canceled: " + symbol);
        },
        delegate() {
            Debug.Log("Purchase delayed: " + symbol);
        });

        return "Purchasing item: " + symbol;
    }

    /// <summary>
    /// int.TryParse writes 0 when parsing fails, so the default of 36 never survives. "CF 24" sets
    /// size 24, and "CF big" sets size 0.
    /// </summary>
    private string ConsoleFont(params string[] args) {
        if ( args.Length == 0 ) {
            return "must specify font size";
        }
        
        int fontSize = 36;
        int.TryParse(args[0], out fontSize);
        UI.outputText.fontSize = fontSize;
        return string.Format("Set font size to {0}...", fontSize);
    }

    /// <summary>
    /// Arguments before the filename that start with "-" become lowercase options, the first other
    /// argument is the filename, and the rest are script arguments. For example, "SCRIPT -Verbose
    /// setup.txt foo" gives options {verbose}, resource "scripts/setup" and arguments ["foo"].
    /// </summary>
    private string RunScript(params string[] args)
    {
        List<string> scriptArgs = new List<string>();
        HashSet<string> options = new HashSet<string>();

        string filename = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (filename == null)
            {
                if (args[i].StartsWith("-"))
                {
                    string option = args[i].Substring(1).ToLower();
                    options.Add(option);
                }
                else
                {
                    filename = "scripts/" + args[i];

                    if (filename.EndsWith(".txt"))
                    {
                        // Resources.Load takes a path without an extension, so a trailing ".txt"
                        // is removed.
                        filename = filename.Substring(0, filename.Length - 4);
                    }
                }
            }
            else {
                scriptArgs.Add(args[i]);
            }
        }

        if (filename == null)
        {
            return "usage: SCRIPT [options] <scriptName>";
        }

        var txt = Resources.Load<TextAsset>( filename );
        if (txt == null)
        {
			return "Unable to open script file: " + filename;
        }

        // Splitting on '\n' can leave a trailing '\r' on each line. ReadNextScriptLine's Trim
        // removes it.
        scriptLines = txt.text.Split('\n');
        scriptLineIndex = 0;

        // Execution continues through callbacks, so this command returns an empty string instead
        // of the script's output.
        ReadNextScriptLine(options, scriptArgs.ToArray());

        return string.Empty;
    }

    /// <summary>
    /// Each line starts a coroutine whose callback reads the next line, forming a chain. When the
    /// lines run out, the script state is cleared, and the completion message is printed only with
    /// -verbose.
    /// </summary>
    private void ReadNextScriptLine(HashSet<string> options, string[] args)
    {
        if (scriptLines != null && scriptLineIndex < scriptLines.Length)
        {
            string line = scriptLines[scriptLineIndex].Trim();
            scriptLineIndex++;

            StartCoroutine(InterpretLineAsync(options, line, args, delegate() {
                ReadNextScriptLine(options, args);
            }));
            return;
        }
        else {
            scriptLines = null;
            if (options.Contains("verbose"))
            {
                Wenzil.Console.Console.Log("Script execution complete.");
            }
        }
    }

    /// <summary>
    /// The line runs at once, and the callback waits while asynchCommandInProcess is true. A
    /// command that sets the flag must clear it, as StandardSuccess and StandardFailure do, or the
    /// script stops at that line. If the flag is already false, the coroutine finishes inside
    /// StartCoroutine and the next line starts in the same frame.
    /// </summary>
    private IEnumerator InterpretLineAsync(HashSet<string> options, string line, string[] args, Action callback)
    {
        if (options.Contains("verbose"))
        {
            Wenzil.Console.Console.Log("script> " + line);
        }

        InterpretLine(line, args);
        while (asynchCommandInProcess)
        {
            yield return 0;
        }

        callback();
    }

    /// <summary>
    /// The checks run in order: comments and blank lines are skipped, then variable directives are
    /// tried, and anything else is run as a command.
    /// </summary>
    private void InterpretLine(string line, string[] args)
    {
        if (LineIsComment(line))
        {
            return;
        }

        if (LineIsEmpty(line))
        {
            return;
        }

        if (!ProcessLine(line))
        {
            ExecuteCommandFromLine(line, args);
        }
    }

    private bool LineIsComment(string line)
    {
        // Leading whitespace is ignored, so an indented "#" line is still a comment.
        if (line.Trim().StartsWith("#"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool LineIsEmpty(string line)
    {
        return line.Trim().Length == 0;
    }

    /// <summary>
    /// Handles lines that start with ':'. TrimStart removes every leading colon. A line with no '='
    /// that is not clear_variables returns false, and the original line, colon included, is then
    /// run as a command.
    /// </summary>
    private bool ProcessLine(string line)
    {
        if (line.StartsWith(":"))
        {
            line = line.TrimStart(new char[] { ':' }); // ok, skip the colon

            if (line.Contains("="))
            {
                // set value
                string[] vars = line.Split('=');

                // Only the first two parts are used, so ":a = b=c" stores "b" under "a".
                for (int i = 0; i < vars.Length; i++)
                    vars[i] = vars[i].Trim(); // remove whitespace

                variables[vars[0]] = vars[1].Trim();
                return true;
            }
            else if (line.CompareTo("clear_variables") == 0){
                variables.Clear();
                return true;
            }
        }
        return false;
    }

    void ExecuteCommandFromLine(string line, string[] arguments)
    {
        // crudely parse out commands. Format: {command [args]}
        string commandName = string.Empty;
        // Separators that sit next to each other produce empty words, which become empty
        // arguments. For example, "ECHO a, b" passes ["a", "", "b"].
        string[] words = line.Split(new char[] { ' ', ',', ':', '\t' }); // break line into words
        int numargs = words.Length - 1; // args are all but command
        string[] args = new string[numargs];

        commandName = words[0]; // command name is first
        
        for (int i = 0; i < words.Length-1; i++)
        {
            args[i] = ProcessArgument(words[i+1], arguments);
        }

        // The command's returned text, including any error text for an unknown command name, is
        // written to the console.
        Wenzil.Console.Console.Log(ConsoleCommandsDatabase.ExecuteCommand(commandName, args));
    }

    /// <summary>
    /// Only words wrapped in braces are substituted, and all outer braces are trimmed, so "{{x}}"
    /// looks up "x".
    /// </summary>
    private string ProcessArgument(string arg, string[] arguments)
    {
        if (arg.StartsWith("{") && arg.EndsWith("}"))
        {
            // if it's a variable, do a lookup

            arg = arg.Trim(new char[] {'{','}'});
            // With script arguments ["foo"], "{0}" gives "foo" and "{1}" gives an empty string. A
            // name with no variable set, such as "{speed}", comes back as "speed" without the
            // braces.
            int argument_number = 0;
            bool isNumber = int.TryParse(arg, out argument_number);
            
            if (isNumber)
            {
                // argument
                if (argument_number < arguments.Length)
                {
                    return arguments[argument_number];
                }
                else {
                    return string.Empty;
                }
            }
            else
            {
                // variable
                if (variables.ContainsKey(arg))
                {
                    return variables[arg];
                }
            }
        }

        return arg;
    }

    private string Echo(params string[] args)
    {
        // Arguments are split on whitespace before they arrive, so original spacing is lost and
        // words are rejoined with single spaces.
        return string.Join(" ", args);
    }

    private string ListTextures(params string[] args)
    {
        UnityEngine.Object[] textures = FindObjectsOfType(typeof(Texture2D));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < textures.Length; ++i)
        {
            Texture2D texture = (Texture2D)textures[i];
            // Each line shows the texture's name, size and format, and a total count follows.
            sb.AppendFormat("{0} ({1}x{2}) {3}\n", texture.name, texture.width, texture.height, texture.format);
        }

        sb.AppendFormat("{0} textures found", textures.Length);

        return sb.ToString();
    }

    private string ClearCache(params string[] args)
    {
        // The bool that CleanCache returns is ignored, so the message is the same whether or not
        // the cache was cleared.
        Caching.CleanCache();
        return "asset bundle cache cleared";
    }

    /// <summary>
    /// The subcommands are list, get, set, reset and usefile. A missing required argument returns
    /// the CONFIG help. Only a KeyNotFoundException is turned into an error message; other
    /// exceptions are not caught.
    /// </summary>
    private string ConfigCommand(params string[] args)
    {
        if (args.Length < 1)
        {
            return Help("CONFIG");
        }

        string subCommand = args[0];

        if (subCommand == "list")
        {
            string result = "Config Variables:";
            foreach (string name in Config.GetAllValueNames())
            {
                result += "\n   " + name + " = " + Config.GetString(name);
            }

            // Return a message back to the calling script
            return result;
        }
        else if (subCommand == "get")
        {
            if (args.Length < 2)
            {
                return Help("CONFIG");
            }

            string name = args[1];
            try
            {
                string value = Config.GetString(name);

                return name + " = " + value;
            }
            catch (KeyNotFoundException kex)
            {
                return "Invalid config variable: " + name + " " + kex.ToString();
            }

        }
        else if (subCommand == "set")
        {
            if (args.Length < 3)
            {
                return Help("CONFIG");
            }

            string name = args[1];
            string value = args[2];

            try
            {
                Config.SetString(name, value);

                // Reads the value back so the output shows what Config actually stored, not the
                // raw argument.
                value = Config.GetString(name);

                return name + " = " + value;
            }
            catch (KeyNotFoundException kex)
            {
                return "Invalid config variable: " + name + " " + kex.ToString();
            }
        }
        else if (subCommand == "reset")
        {
            // With no variable name given, every known config value is reset to its default.
            if (args.Length < 2)
            {
                foreach (string name in Config.GetAllValueNames())
                {
                    Config.Reset(name);
                }

                return "Resetting all config variables...";
            }
            else
            {
                string name = args[1];

                try
                {
                    Config.Reset(name);
                    string value = Config.GetString(name);

                    return name + " = " + value;
                }
                catch (KeyNotFoundException kex)
                {
                    return "Invalid config variable: " + name + " " + kex.ToString();
                }

            }
        }
        else if ( subCommand == "usefile" ) {
            if ( args.Length < 2 ) {
                return "File Name Needed";
            }
            string filename = args[1];
            // Short aliases map to resource names, so "CONFIG usefile ci" loads "config-ci".
            if ( filename == "demo" ) {
                filename = "config-defaults-demo";
            }
            if ( filename == "ci" ) {
                filename = "config-ci";
            }
            if ( filename == "daily" ) {
                filename = "config-defaults-daily";
            }
            if ( filename == "defaults" ) {
                filename = "config-defaults";
            }

            try {
                var txt = Resources.Load(filename) as TextAsset;

                // The resource is checked before anything changes, so a missing file leaves the
                // current configuration in place.
                if (txt == null)
                {
                    return "Cannot find config file " + filename + ".txt in Resource directory";
                }
                Config.SetPreferredConfigFile(filename);
                Config.SetConfigValuesFromFile(filename);
                // reset the login token as it might have changed from new to old, or vice versa
                ResetAccount();

                return "Config Set to: " + filename + " and Auth Token has been reset.  Restart Game to reconnect.";
            }
            catch (Exception ex) {
                return "Invalid config file : " + filename + " " + ex.ToString();
            }
        }
        else
        {
            string result = "Unrecognized Config Command: " + subCommand;
            result += "\n\n";
            result += Help("CONFIG");
            return result;
        }
    }


    /// <summary>
    /// "on" stores the flag and a file name. The name is taken only when exactly two arguments are
    /// given, so "on a b" still records to LogPlay.txt.
    /// </summary>
    private string SetLogPlay(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Usage: LogPlay <on/off> [<filename>]";
        }

        if (args[0].CompareTo("on") == 0)
        {
            string filename = String.Empty;
            if (args.Length == 2)
            {
                filename = args[1];
            }
            else
            {
                filename = "LogPlay.txt";
            }

            Config.SetBool("LogPlay", true);
            Config.SetString("LogPlayFile", filename);

            return "LogPlay recording turned on for file " + filename;
        }
        else if (args[0].CompareTo("off") == 0)
        {
            Config.SetBool("LogPlay", false);

            return "LogPlay recording turned off.";
        }
        else
        {
            return "Usage: LogPlay <on/off> [<filename>]";
        }

    }

    /// <summary>
    /// Logs the outcome and clears asynchCommandInProcess, which lets a waiting script line
    /// continue. StandardFailure does the same and also prints the response body.
    /// </summary>
    private void StandardSuccess(NetMsg.Response response)
    {
        Wenzil.Console.Console.Log("Request succeeded");
        this.asynchCommandInProcess = false;
    }

    private void StandardFailure(NetMsg.Response response)
    {
        Wenzil.Console.Console.Log("Request failed:");
        Wenzil.Console.Console.Log(response.rawRequest.text);
        this.asynchCommandInProcess = false;
    }

    private string DeepLinkValue(params string[] args) {
        // Returns the stored deep link text as it is.
        string deeplink = UnityDeeplinks._deepLinkHistory;
        return deeplink;
    }

    private void ButtonHelperOnClick(string btninfo) {
    }

    /// <summary>
    /// Adds a click listener to every Button found. infoStr is declared inside the loop, so each
    /// lambda captures the details of its own button, taken when the listener is added. Running
    /// this again adds a second listener to each button.
    /// </summary>
    private string ButtonHelperCommand(params string[] args) {
        Debug.Log("Registering button callbacks...");
        var allButtons = FindObjectsOfType(typeof(UnityEngine.UI.Button)) as UnityEngine.UI.Button[];

        foreach (UnityEngine.UI.Button dinButtons in allButtons) {
            var infoStr = string.Format("Name {0}, GameObject {1}, Parent {2}", dinButtons.name, dinButtons.ToString(), dinButtons.transform.parent.ToString());
            dinButtons.onClick.AddListener(()=>{ButtonHelperOnClick(infoStr);});
        }

        return string.Empty;
    }

    private string TestPubNubCommand(params string[] args) {
        if ( args.Length < 1 ) {
            return "Usage: Test_Pubnub [subscribe | unsubscribe]";
        }

        // Accepts change_aoi_filter as well as subscribe, although the usage text names only
        // subscribe. Every other value is rejected.
        if( args[0].CompareTo("subscribe") == 0 || args[0].CompareTo("change_aoi_filter") == 0 ) {
            StartCoroutine( RunDelayedPNCommand( args ) );
            return "Operation Will Run In 3 Second To Isolate Memory Profile From Console";
        } else {
            return "Invalid Argument";
        }
    }

    /// <summary>
    /// Waits three seconds before acting, so the memory used by the console command is kept apart
    /// from the operation being profiled.
    /// </summary>
    private IEnumerator RunDelayedPNCommand( string[] args ) {
        yield return Yielders.Seconds( 3.0f );
        if( args[0].CompareTo("subscribe") == 0 ) {
            
            GameEventMessageHandler handler = new GameEventMessageHandler( GameNotificationChat.Notification.ProcessReceived );
            // Subscribes to all fifty test channels, with chat notification processing as the
            // message handler.
            SingletonMonoBehaviour<PubnubSubscriptionManager,CreateOnRequest>.instance.SubscribeToCustomNotificationChannels( channelStrings, handler );
        }
        if( args[0].CompareTo("change_aoi_filter") == 0 ) {
            Debug.Log( "Changing Filter For Bounds" );   
            // Updates the filter using the fixed bounds passed here.
            SingletonMonoBehaviour<AreaOfInterestManager,CreateOnRequest>.instance.UpdatePubnubFilterForBounds( 0, 0, 8, 8 );
        }

    }
    
    /// <summary>
    /// Sends the argument as an "rt" automation command. The doubled braces in the format are
    /// escapes, so "RT smoke/login" sends [{"automation_command":"rt smoke/login"}].
    /// </summary>
    private string RunTest( params string[] args ) {
        if ( TrilleonAutomation.AutomationMaster.StaticSelf == null ) {
            return "Automation framework is inactive in this environment.";
        }

        TrilleonAutomation.AutomationMaster.StaticSelf.GetComponent<TrilleonAutomation.Arbiter>().ReceiveMessage( string.Format( "[{{\"automation_command\":\"rt {0}\"}}]", args[0] ) );
        return "Launching Test(s)";
    }

    private string ReturnAutomationRequest( params string[] args ) {
        if ( TrilleonAutomation.AutomationMaster.StaticSelf == null ) {
            return "Automation framework is inactive in this environment.";
        }

        string request = args[0];
        // Names are matched in lowercase, so "TR" and "tr" behave the same. The logs request needs
        // a second, numeric argument giving the count passed to ReturnLatestLogs.
        switch( request.ToLower() ) {
        case "logs":
        case "l":
            return TrilleonAutomation.AutoConsole.ReturnLatestLogs( Int32.Parse( args[ 1 ]) ).ToString();
        case "channel":
        case "c":
            return TrilleonAutomation.AutomationMaster.StaticSelf.GetComponent<TrilleonAutomation.Arbiter>().channelName;
        case "buddy_channel":
        case "buddy channel":
        case "buddychannel":
        case "bc":
            return TrilleonAutomation.AutomationMaster.StaticSelf.GetComponent<TrilleonAutomation.Arbiter>().buddyChannelName;
        case "test_results":
        case "test results":
        case "testresults":
        case "results":
        case "tests":
        case "tr":
            StringBuilder allResults = new StringBuilder();
            List<string> tests = TrilleonAutomation.AutomationMaster.TestRunContext.completedTests;
            // Each completed test takes the first list that contains it, checked as passes,
            // skipped, then ignored. A test in none of these lists is reported as Fail.
            for( int i = 0; i < tests.Count; ++i ) {
                string result = string.Empty;
                if( TrilleonAutomation.AutomationMaster.TestRunContext.passes.tests.Contains( tests[ i ] ) ) {
                    result = "Pass";
                } else if( TrilleonAutomation.AutomationMaster.TestRunContext.skipped.tests.Contains( tests[ i ] ) ) {
                    result = "Skipped";
                } else if( TrilleonAutomation.AutomationMaster.TestRunContext.ignored.tests.Contains( tests[ i ] ) ) {
                    result = "Ignored";
                } else {
                    result = "Fail";
                }
                allResults.AppendLine( string.Format( "{0} : {1}", tests[ i ], result ) );
            }
            return allResults.ToString();
        default:
            return "Request/Command unknown!";
        }
    }
    #endregion

    /// <summary>
    /// Detects a three-finger swipe. Touches that have not ended or been cancelled are counted and
    /// their positions averaged. The first frame with three fingers sets the start point, and a
    /// later frame with the average more than 20 pixels away toggles the console.
    /// </summary>
    void Update() {
        if ( !_canOpen ) {
            return;
        }

        int touchingCount = 0;
        Vector2 averagePosition = new Vector2();
        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);
            if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled){
                touchingCount++;
                averagePosition += touch.position;
            }
        }
        
        // waitForRelease stops one long swipe from toggling the console again. It resets only
        // after every finger has lifted.
        if (touchingCount == 3 && !waitForRelease)
        {
            // Dividing by 3 is correct because this branch runs only when exactly three touches
            // are counted.
            averagePosition /= 3f;
            // The start point is recorded again whenever the previous frame did not have exactly
            // three fingers. For example, a start of (100,100) and an average of (115,115) are
            // about 21.2 pixels apart, so the console toggles.
            if (fingerCount != 3)
            {
                averagePositionStart = averagePosition;
            }
            else if ((averagePositionStart - averagePosition).magnitude > 20f)
            {
                this.UI.ToggleConsole();
                waitForRelease = true;
            }
        }
        else if (touchingCount == 0 && waitForRelease)
        {
            waitForRelease = false;
        }

        fingerCount = touchingCount;
    }
    /// <summary>
    /// Touch count from the previous frame, the average position when three fingers first touched,
    /// and the release latch used by Update.
    /// </summary>
    int fingerCount = 0;
    Vector2 averagePositionStart;
    bool waitForRelease = false;
}
