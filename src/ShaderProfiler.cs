/*
 * Times shaders by drawing screen-covering quads with one test's shader after each camera render,
 * cycling through the test list one shader per frame, and shows the timings in a sortable IMGUI
 * table. Start creates the shared material and prefills a Result per shader name with its pass
 * count. Each Profile call stores one elapsed time in that shader's rolling window, then rebuilds
 * and sorts resultDisplay by the sorting and sortDir fields that the OnGUI header buttons change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShaderProfiler : MonoBehaviour
{
    public class ResultDisplay
    {
        public string name;
        public float average;
        public float last;
        public Vector2 minMax;
        /// <summary>
        /// Copied from material.passCount when Prefill runs.
        /// </summary>
        public int passes;
    }
    public class Result
    {
        public int passes;
        /// <summary>
        /// Rolling window of the last ten samples.
        /// </summary>
        List<float> data = new List<float>();

        public void Add(float f)
        {
            data.Add(f);
            // The eleventh sample drops the oldest, keeping the count at ten.
            if (data.Count > 10)
                data.RemoveAt(0);
        }
        public ResultDisplay GetDisplayData()
        {
            ResultDisplay res = new ResultDisplay();
            res.passes = passes;
            float min, max, avg;
            Stats(out avg, out min, out max);
            res.average = avg;
            res.minMax.x = min;
            res.minMax.y = max;
            res.last = Last();
            return res;
        }
        public void Stats(out float average, out float min, out float max)
        {
            // With no samples the outputs stay at these starts: min 100000000, max 0, average 0.
            min = 100000000;
            max = 0;
            average = 0;
            if (data.Count == 0)
                return;
            float[] arr = data.ToArray();
            for (int a = 0; a < arr.Length; a++)
            {
                float f = arr[a];
                average += f;
                if (f < min)
                    min = f;
                if (f > max)
                    max = f;
            }
            average /= arr.Length;
        }
        public float Last()
        {
            // Returns 0 before any sample is recorded.
            if (data.Count == 0)
                return 0;
            return data[data.Count - 1];
        }
    }
    [Serializable]
    public class Test
    {
        public Shader shader;
        /// <summary>
        /// Each name here is a texture property set to the shared texture before drawing.
        /// </summary>
        public List<string> textureIds = new List<string>();
    }
    public Texture2D texture;
    /// <summary>
    /// Quads drawn per shader pass in each profiled frame.
    /// </summary>
    public int drawCount = 50;

    enum SortMode
    {
        Name,
        Average,
        Min,
        Max,
        Last,
        Passes
    }
    public bool ignoreHidden = true;
    public List<Test> tests = new List<Test>();
    /// <summary>
    /// Keyed by shader name, so tests using the same shader share one Result.
    /// </summary>
    public Dictionary<string, Result> results = new Dictionary<string, Result>();
    public List<ResultDisplay> resultDisplay = new List<ResultDisplay>();
    SortMode sorting = SortMode.Average;
    int sortDir = 1;

    /// <summary>
    /// Clicking the active column flips direction; clicking another column switches to it and keeps
    /// the current direction.
    /// </summary>
    void SortToggle(SortMode mode)
    {
        if (sorting == mode)
            sortDir *= -1;
        else
            sorting = mode;
    }

    Vector2 scroll;
    Texture2D background;
    void OnGUI()
    {
        if (background == null)
        {
            background = new Texture2D(1, 1);
            background.SetPixel(0, 0, new Color(0.1f, 0.1f, 0.1f, 0.8f));
            background.Apply();
        }
        GUI.DrawTexture(new Rect(0, 0, 1030, UnityEngine.Screen.height), background);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Shader Name", GUILayout.Width(300)))
            SortToggle(SortMode.Name);
        // curPass counts completed rounds through the test list.
        GUILayout.Label("Frame:" + curPass.ToString(), GUILayout.Width(90));
        GUILayout.Label("Draws:" + drawCount.ToString(), GUILayout.Width(90));
        if (GUILayout.Button("Average", GUILayout.Width(100)))
            SortToggle(SortMode.Average);
        if (GUILayout.Button("Last Frame", GUILayout.Width(100)))
            SortToggle(SortMode.Last);
        if (GUILayout.Button("Min", GUILayout.Width(100)))
            SortToggle(SortMode.Min);
        if (GUILayout.Button("Max", GUILayout.Width(100)))
            SortToggle(SortMode.Max);
        if (GUILayout.Button("Passes", GUILayout.Width(100)))
            SortToggle(SortMode.Passes);
        GUILayout.EndHorizontal();
        scroll = GUILayout.BeginScrollView(scroll);
        for (int a = 0; a < resultDisplay.Count; a++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(resultDisplay[a].name, GUILayout.Width(500));
            GUILayout.Label(resultDisplay[a].average.ToString(), GUILayout.Width(100));
            GUILayout.Label(resultDisplay[a].last.ToString(), GUILayout.Width(100));
            GUILayout.Label(resultDisplay[a].minMax.x.ToString(), GUILayout.Width(100));
            GUILayout.Label(resultDisplay[a].minMax.y.ToString(), GUILayout.Width(100));
            GUILayout.Label(resultDisplay[a].passes.ToString(), GUILayout.Width(100));
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

    }

    /// <summary>
    /// Needs material, so it runs after Start creates it; each shader is assigned in turn just to
    /// read its pass count.
    /// </summary>
    void Prefill()
    {
        results.Clear();
        for (int a = 0; a < tests.Count; a++)
        {
            Test t = tests[a];
            Shader s = t.shader;
            Result r = new Result();
            material.shader = s;
            r.passes = material.passCount;
            results[s.name] = r;
        }
    }

    float lastTime;
    int curIdx;
    Material material;
    int curPass;
    void Start()
    {
        material = new Material(Shader.Find("Diffuse"));
        Prefill();
        lastTime = Time.realtimeSinceStartup;
    }

    static Comparison<ResultDisplay> abs;
    void OnPostRender()
    {
        Profile(drawCount);
    }

    /// <summary>
    /// Profiles one test per call; after the last test a call only resets the index, counts a
    /// finished round and restarts the clock, so that frame records nothing.
    /// </summary>
    void Profile(int passCount)
    {
        if (curIdx < tests.Count)
        {
            Test t = tests[curIdx];
            Shader s = t.shader;
            curIdx++;
            material.shader = s;
            // Each child needs a Renderer, as GetComponent's result is used directly.
            for (int a = 0; a < transform.childCount; a++)
                transform.GetChild(a).GetComponent<Renderer>().sharedMaterial = material;

            for (int a = 0; a < t.textureIds.Count; a++)
                material.SetTexture(t.textureIds[a], texture);

            // Draws total passCount times the shader's pass count per frame: 50 with a two-pass
            // shader is 100 quads.
            for (int p = 0; p < passCount; p++)
            {
                GL.PushMatrix();
                GL.Color(new Color(1, 1, 1, 1));
                // LoadOrtho maps 0..1 to the viewport, so each quad covers the screen.
                GL.LoadOrtho();
                for (int a = 0; a < material.passCount; a++)
                {
                    material.SetPass(a);
                    GL.Begin(GL.QUADS);
                    GL.TexCoord(new Vector3(0, 0f, 0));
                    GL.Vertex3(0, 0, 0);
                    GL.TexCoord(new Vector3(0, 1f, 0));
                    GL.Vertex3(0, 1, 0);
                    GL.TexCoord(new Vector3(1, 1f, 0));
                    GL.Vertex3(1, 1, 0);
                    GL.TexCoord(new Vector3(1, 0, 0));
                    GL.Vertex3(1, 0, 0);
                    GL.End();
                }
                GL.PopMatrix();
            }
            // The interval runs from the previous Profile timestamp to now, so it covers the rest
            // of that frame as well as these draws.
            float now = Time.realtimeSinceStartup;
            float passed = now - lastTime;
            lastTime = Time.realtimeSinceStartup;
            results[s.name].Add(passed);
        }
        else
        {
            // The wrap frame records nothing, so the next test's interval starts from here.
            curIdx = 0;
            curPass++;
            lastTime = Time.realtimeSinceStartup;
        }
        
        // The table is rebuilt on every call, including wrap frames.
        resultDisplay.Clear();
        foreach (string k in results.Keys)
        {
            Result r = results[k];
            ResultDisplay d = r.GetDisplayData();
            d.name = k;
            resultDisplay.Add(d);
        }
        switch (sorting)
        {
            case SortMode.Average:
                resultDisplay.Sort((x, y) =>
                {
                    // With sortDir 1, a smaller x returns 1 and sorts later, so averages 3 and 5
                    // list 5 first; sortDir -1 reverses this.
                    return x.average == y.average ? 0 : x.average < y.average ? sortDir : -1 * sortDir;
                });
                break;
            case SortMode.Last:
                    resultDisplay.Sort((x, y) =>
                    {
                        return x.last == y.last ? 0 : x.last < y.last ? sortDir : -1 * sortDir;
                    });
                break;
            case SortMode.Min:
                resultDisplay.Sort((x, y) =>
                {
                    return x.minMax.x == y.minMax.x ? 0 : x.minMax.x < y.minMax.x ? sortDir : -1 * sortDir;
                });
                break;
            case SortMode.Max:
                resultDisplay.Sort((x, y) =>
                {
                    return x.minMax.y == y.minMax.y ? 0 : x.minMax.y < y.minMax.y ? sortDir : -1 * sortDir;
                });
                break;
            case SortMode.Name:
                resultDisplay.Sort((x, y) =>
                {
                    // Name order is ascending string comparison and ignores sortDir.
                    return x.name.CompareTo(y.name);
                });
                break;
            case SortMode.Passes:
                resultDisplay.Sort((x, y) =>
                {
                    return x.passes == y.passes ? 0 : x.passes < y.passes ? sortDir : -1 * sortDir;
                });
                break;
        }

    }
}
