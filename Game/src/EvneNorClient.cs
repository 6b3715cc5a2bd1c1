using System;
using UnityEngine;
using EvneNor.Bridge;
using EvneNor.Bridge.API;
using EvneNor.Bridge.API.Internal;
using EvneNor.Bridge.Wrapper;

/// <summary>
/// The scripts' door to the promotion SDK: hands each call on to the bridge's client. The client
/// must be initialized before it is updated, drawn or asked for a feature, so until then those
/// calls do nothing and the features and UIs come back null.
/// </summary>
public static class EvneNorClient
{
	private static bool m_IsInitialized;
	private static Vector3 m_LastPointer;

	private static IClient Client
	{
		get { return EvneNorBridge.Instance.Client; }
	}

	public static bool IsInitialized
	{
		get { return m_IsInitialized; }
	}

	public static ISubscription Newsletter
	{
		get { return m_IsInitialized ? Client.Newsletter : null; }
	}

	public static ISubscription TellAFriend
	{
		get { return m_IsInitialized ? Client.TellAFriend : null; }
	}

	public static IRating Rating
	{
		get { return m_IsInitialized ? Client.Rating : null; }
	}

	public static IStore Store
	{
		get { return m_IsInitialized ? Client.Store : null; }
	}

	/// <summary>
	/// Starts the client for gameId, keeping its data and cache in the game's data folder.
	/// </summary>
	public static bool Initialize(string gameId)
	{
		string dataDir = Application.persistentDataPath;
		m_IsInitialized = Client.Initialize(new BlankRenderer(), gameId, dataDir, dataDir, dataDir);
		return m_IsInitialized;
	}

	/// <summary>
	/// Ends the client's session. The bridge holds one client a run, which its Dispose would leave
	/// unable to start again, so only the native side is finalized and the next Initialize starts
	/// a new session.
	/// </summary>
	public static void Dispose()
	{
		m_IsInitialized = false;
		Natives.FinalizeClient();
	}

	public static void Update()
	{
		if (m_IsInitialized)
		{
			Client.Update();
		}
	}

	public static IUI CreateDashboard()
	{
		return m_IsInitialized ? Client.CreateDashboard() : null;
	}

	public static IUI CreateMoreGames()
	{
		return m_IsInitialized ? Client.CreateMoreGames() : null;
	}

	/// <summary>
	/// Passes this frame's mouse, Escape key and typed text on to ui. The SDK counts y from the top.
	/// </summary>
	public static void UpdateInput(IUI ui)
	{
		Vector3 pointer = Input.mousePosition;
		int x = (int)pointer.x;
		int y = Screen.height - (int)pointer.y;

		if (pointer != m_LastPointer)
		{
			m_LastPointer = pointer;
			ui.OnPointerMove(x, y);
		}
		if (Input.GetMouseButtonDown(0))
		{
			ui.OnPointer(x, y, EvneNor.Bridge.API.Button.First, ButtonState.Press, PointerSource.Mouse);
		}
		if (Input.GetMouseButtonUp(0))
		{
			ui.OnPointer(x, y, EvneNor.Bridge.API.Button.First, ButtonState.Release, PointerSource.Mouse);
		}

		if (Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			ui.OnKey(EvneNor.Bridge.API.KeyCode.Escape, KeyState.Press);
		}
		if (Input.GetKeyUp(UnityEngine.KeyCode.Escape))
		{
			ui.OnKey(EvneNor.Bridge.API.KeyCode.Escape, KeyState.Release);
		}

		foreach (char c in Input.inputString)
		{
			ui.OnChar(c);
		}
	}

	/// <summary>
	/// Draws ui over the scene, inside the client's scene brackets.
	/// </summary>
	public static void Render(IUI ui)
	{
		if (!m_IsInitialized)
		{
			return;
		}
		Client.BeginScene();
		ui.Render();
		Client.EndScene();
	}

	/// <summary>
	/// What the SDK draws with. Nothing is drawn in this build: images get handles and draws are
	/// dropped.
	/// </summary>
	private class BlankRenderer : IUnityRenderer
	{
		private long m_NextImage;

		public int Width
		{
			get { return Screen.width; }
		}

		public int Height
		{
			get { return Screen.height; }
		}

		public void BeginScene() {}
		public void EndScene() {}
		public void SetBlendMode(int mode) {}

		public IntPtr CreateImage(int width, int height, int format, IntPtr data, int size)
		{
			return new IntPtr(++m_NextImage);
		}

		public bool UpdateImage(IntPtr image, EvneNor.Bridge.API.Internal.Rect rect, IntPtr data, int size)
		{
			return true;
		}

		public void DestroyImage(IntPtr image) {}
		public void DrawImage(IntPtr image, Matrix4 matrix, EvneNor.Bridge.API.Internal.Rect rect, EvneNor.Bridge.API.Internal.Color color) {}
		public void DrawPrimitive(IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount) {}
		public void DrawPrimitiveIndexed(IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount, IntPtr indices, int indexCount) {}
	}
}
