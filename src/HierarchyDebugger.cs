/*
 * Draws a full-screen IMGUI overlay with a collapsible tree of the scene's root transforms in the
 * left third and, for the clicked object, an active toggle, its layer and a foldout per component
 * listing public field values in the rest. OnGUI rebuilds the root list when asked, then recurses
 * through DrawObjFolder and DrawObj, which set the shared selected field that the inspector half
 * reads later in the same pass. Expanded state persists between frames in two dictionaries keyed
 * by instance ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;

public class HierarchyDebugger : SingletonMonoBehaviour<HierarchyDebugger, CreateOnRequest>
{
    /// <summary>
    /// A 1x1 dark translucent texture, created lazily on the first OnGUI call and stretched over
    /// the whole screen behind the panels.
    /// </summary>
    Texture2D background;
    Vector2 hierarchyScroll;
    Vector2 inspectorScroll;
    Transform selected;
    List<Transform> sceneRoots = new List<Transform>();
    /// <summary>
    /// Transform instance ID to expanded state; DrawObjFolder adds unseen transforms as collapsed
    /// (false).
    /// </summary>
    Dictionary<int, bool> folders = new Dictionary<int, bool>();
    /// <summary>
    /// Component instance ID to expanded state; DrawComponent adds unseen components as expanded
    /// (true).
    /// </summary>
    Dictionary<int, bool> comFolders = new Dictionary<int, bool>();
    void OnGUI()
    {
        if (background == null)
        {
            background = new Texture2D(1, 1);
            background.SetPixel(0, 0, new Color(0.1f, 0.1f, 0.1f, 0.8f));
            background.Apply();
        }
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
        GUILayout.BeginHorizontal();

        GUILayout.BeginArea(new Rect(0, 0, Screen.width / 3, Screen.height));
        GUILayout.BeginVertical();
        // Roots are rebuilt on Refresh or whenever the list is empty, so the first frame fills it
        // without a click, and a scan that finds nothing repeats on every OnGUI call.
        if (GUILayout.Button("Refresh") || sceneRoots.Count == 0)
        {
            sceneRoots.Clear();
            // FindObjectsOfType skips inactive objects, so roots deactivated before a rescan drop
            // out of the list.
            Transform[] objs = GameObject.FindObjectsOfType<Transform>();
            for (int a = 0; a < objs.Length; a++)
            {
                // Parentless transforms become roots; their children are reached through the
                // recursion in DrawObjFolder.
                if (objs[a].parent == null)
                    sceneRoots.Add(objs[a]);
            }
        }
        hierarchyScroll = GUILayout.BeginScrollView(hierarchyScroll);
        for (int a = 0; a < sceneRoots.Count; a++)
        {
            DrawObjFolder(sceneRoots[a], 0);
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        if (selected != null)
        {
            // Integer division sets both offset and width: at width 1000 the area starts at 333
            // and is 666 wide.
            GUILayout.BeginArea(new Rect(Screen.width / 3, 0, Screen.width / 3 * 2, Screen.height));
            GUILayout.BeginVertical();
            GUILayout.Space(30);
            GUILayout.Label("PROPERTIES");
            
            
            GUILayout.BeginHorizontal();
            // Comparing old and new toggle values means SetActive runs only on a click, not on
            // every repaint.
            bool wasActive = selected.gameObject.activeSelf;
            bool isActive = GUILayout.Toggle(wasActive, selected.name);
            if (isActive != wasActive)
                selected.gameObject.SetActive(isActive);
            GUILayout.EndHorizontal();
            GUILayout.Label("Layer: " + selected.gameObject.layer);
            inspectorScroll = GUILayout.BeginScrollView(inspectorScroll);
            // DrawComponent returns early on null entries in this array.
            Component[] components = selected.gameObject.GetComponents<Component>();
            for (int a = 0; a < components.Length; a++)
            {
                DrawComponent(components[a]);
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        GUILayout.EndHorizontal();
    }

    void DrawComponent(Component c)
    {
        if (c == null)
            return;
        Type t = c.GetType();
        GUILayout.Space(1);
        // A component seen for the first time gets a default entry so the lookup below cannot
        // miss.
        if (!comFolders.ContainsKey(c.GetInstanceID()))
            comFolders[c.GetInstanceID()] = true;
        GUILayout.BeginHorizontal();
        bool opened = comFolders[c.GetInstanceID()];
        if (GUILayout.Button(opened ? "-" : "+", GUILayout.Width(20)))
        {
            opened = !opened;
            comFolders[c.GetInstanceID()] = opened;
        }
        // Transform and other non-MonoBehaviour components get no enabled toggle, only the fold
        // button and type name.
        MonoBehaviour mono = c as MonoBehaviour;
        if (mono != null)
        {
            bool wasActive = mono.enabled;
            bool isActive = GUILayout.Toggle(wasActive, string.Empty, GUILayout.Width(20));
            if (isActive != wasActive)
                mono.enabled = isActive;
        }
        GUILayout.Label(t.Name);
        GUILayout.EndHorizontal();
        if (opened)
        {
            // Public instance fields are listed; properties and non-public fields are not, and
            // each value is shown through ToString, with null as the text "null".
            FieldInfo[] f = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
            for (int a = 0; a < f.Length; a++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Space(20);
                // Name column is a sixth of the screen: 200 pixels at width 1200.
                GUILayout.Label(f[a].Name, GUILayout.Width(Screen.width / 6));
                object value = f[a].GetValue(c);
                GUILayout.Label(value == null ? "null" : value.ToString());
                GUILayout.EndHorizontal();
            }
        }
    }
    /// <summary>
    /// Recursive: each depth level indents 20 pixels, so a node at indent 3 starts 60 pixels in.
    /// </summary>
    void DrawObjFolder(Transform root, int indent)
    {
        if (!folders.ContainsKey(root.GetInstanceID()))
            folders[root.GetInstanceID()] = false;
        GUILayout.BeginHorizontal();
        GUILayout.Space(indent * 20);

        bool opened = folders[root.GetInstanceID()];
        // A leaf gets a 20-pixel gap in place of the fold button so its name lines up with
        // siblings that have children.
        if (root.childCount == 0)
        {
            GUILayout.Space(20);
            DrawObj(root);
            GUILayout.EndHorizontal();
        }
        else
        {
            if (GUILayout.Button(opened ? "-" : "+", GUILayout.Width(20)))
            {
                opened = !opened;
                folders[root.GetInstanceID()] = opened;
            }
            DrawObj(root);
            if (opened)
            {
                // The row must be closed before children are drawn so each child starts its own
                // horizontal row; the else branch closes it too.
                GUILayout.EndHorizontal();
                // Children of collapsed nodes are never visited, so a closed subtree costs nothing
                // per frame.
                for (int a = 0; a < root.childCount; a++)
                {
                    DrawObjFolder(root.GetChild(a), indent + 1);
                }
            }
            else
            {
                GUILayout.EndHorizontal();
            }
        }

    }
    void DrawObj(Transform t)
    {
        // The colour is saved and restored so the grey tint for inactive objects does not spill
        // into later controls.
        Color was = GUI.color;
        GUI.color = t.gameObject.activeInHierarchy ? Color.white : Color.gray;
        if (GUILayout.Button(t.gameObject.name))
        {
            // Read in the same OnGUI pass after the tree is drawn; if the object is destroyed,
            // Unity's null comparison hides the inspector.
            selected = t;
        }
        GUI.color = was;
    }
}
