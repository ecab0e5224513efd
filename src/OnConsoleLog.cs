using UnityEngine;
using TalreRia;

/// <summary>
/// A delegate used to hook into the console for logs.
/// </summary>
public delegate void OnConsoleLog(string line);
