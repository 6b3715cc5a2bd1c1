using UnityEngine;
using EvneNor.UI.Components;

/// <summary>
/// Singleton with no members.
/// </summary>
public class LivetileManager : Singleton<LivetileManager>
{

}
