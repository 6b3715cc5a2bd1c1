/*
 * Declares a singleton-based component with no members of its own.
 */
using UnityEngine;

public class LivetileManager : Singleton<LivetileManager>
{

}
