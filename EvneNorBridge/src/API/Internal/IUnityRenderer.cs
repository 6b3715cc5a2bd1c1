/*
 * Drawing surface a client renders through: it reports Width and Height, brackets scenes, and
 * takes blend mode and image format as plain ints. Images are opaque IntPtr handles created and
 * updated from raw data with a size, then destroyed; draws take a Matrix4 plus either a Rect and
 * Color or raw vertex, texture-coordinate and color arrays with counts, optionally indexed.
 */
using System;


namespace EvneNor.Bridge.API.Internal
{
	public interface IUnityRenderer
	{
		int Width { get; }
		int Height { get; }
		
		void BeginScene ();
		void EndScene ();
		void SetBlendMode (int mode);
		
		IntPtr CreateImage (int width, int height, int format, IntPtr data, int size);
		bool UpdateImage (IntPtr image, Rect rect, IntPtr data, int size);
		void DestroyImage (IntPtr image);
		
		void DrawImage (IntPtr image, Matrix4 matrix, Rect rect, Color color);
		void DrawPrimitive (IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount);
		void DrawPrimitiveIndexed (IntPtr image, Matrix4 matrix, IntPtr vertices, IntPtr texCoords, IntPtr colors, int vertexCount, IntPtr indices, int indexCount);
	}
}
