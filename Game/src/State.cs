/*
 * Two dictionaries that serialize through ISerializable. StateContext maps names to arbitrary
 * values, and GameState maps names to StateContext objects. Each one writes its entries as named
 * values in GetObjectData and copies them back in its deserialization constructor. There, an
 * exception stops the copy and keeps the entries read so far.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Object = System.Object;

[Serializable]
public class StateContext : Dictionary<String, Object>, ISerializable
{
	#region Constructors & Serialization
	public StateContext() : base() {}
	public StateContext( SerializationInfo info, StreamingContext ctx ) : base()
	{
		try
		{
			foreach( var entry in info )
			{
				this[ entry.Name ] = entry.Value;
			}
		}
		catch( Exception )
		{
		}
	}

	public override void GetObjectData( SerializationInfo info, StreamingContext ctx )
	{
		foreach( var kv in this )
		{
			// Each value must be serializable by whichever formatter writes this object.
			info.AddValue( kv.Key, kv.Value );
		}
	}
	#endregion
}
	
[Serializable]
public class GameState : Dictionary< string, StateContext >, ISerializable
{
	#region Constructors & Serialization
	public GameState() : base() {}
	public GameState( SerializationInfo info, StreamingContext ctx ) : base()
	{
		try
		{
			foreach( var entry in info )
			{
				this[ entry.Name ] = (StateContext)info.GetValue( entry.Name, typeof( StateContext ) );
			}
		}
		catch( Exception )
		{
		}
	}

	public override void GetObjectData( SerializationInfo info, StreamingContext ctx )
	{
		foreach( var kv in this )
		{
			// The value is written with the declared type StateContext, which is the type the
			// deserialization constructor asks for when reading it back.
			info.AddValue( kv.Key, kv.Value, typeof( StateContext ) );
		}
	}
	#endregion
}
