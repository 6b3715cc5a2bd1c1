/*
 * XML helpers for save files, plus a dictionary that can be written to and read from XML.
 * XMLSerializationUtils opens streams through PortableIO's File and runs XmlSerializer for the
 * type at hand; the encrypted variant only logs a message and writes plain XML.
 * XMLSerializableDictionary writes each entry as an Item holding Key and Value elements, each
 * tagged with the assembly-qualified name of its runtime type. ReadXml uses those names to rebuild
 * each entry, so stored subtypes of KT or VT come back as the same subtypes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PortableIO;

public class XMLSerializationUtils {


    /// <summary>
    /// Falls back to SerializeToXML, so the file is written unencrypted.
    /// </summary>
    public static void SerializeEncryptedToXML<T>(string path, T obj) {
        UnityEngine.Debug.Log ("***SaveSystem: SerializeEncryptedToXML() is not supported");
        SerializeToXML<T> (path, obj);
    }

	public static void SerializeToXML<T>(string path, T obj)
	{
		var serializer = new XmlSerializer(typeof(T));
		using (var writer = new System.IO.StreamWriter(File.GetWriteStream(path)))
		{
			serializer.Serialize(writer, obj);
		}
	}

	/// <summary>
	/// Each reader method builds a serializer for one fixed root type and reads the whole stream;
	/// XmlSerializer throws on XML that does not match that type.
	/// </summary>
	public static WP8StoreUnlock DeserializeStoreCacheFromXML(string path)
	{
		WP8StoreUnlock cache = null;
		var serializer = new XmlSerializer(typeof(WP8StoreUnlock));
		using (var reader = new System.IO.StreamReader(File.GetReadStream(path)))
		{
			cache = (WP8StoreUnlock)serializer.Deserialize (reader);
		}
		return cache;
	}

	public static SaveData DeserializeSaveDataFromXML(string path)
	{
		SaveData savedata = null;
		var serializer = new XmlSerializer(typeof(SaveData));
		using (var reader = new System.IO.StreamReader(File.GetReadStream(path)))
		{
			savedata = (SaveData)serializer.Deserialize (reader);
		}
		return savedata;
	}

	public static GeneralData DeserializeGeneralDataFromXML(string path)
	{
		GeneralData gamedata = null;
		var serializer = new XmlSerializer(typeof(GeneralData));
		using (var reader = new System.IO.StreamReader(File.GetReadStream(path)))
		{
			gamedata = (GeneralData)serializer.Deserialize (reader);
		}
		return gamedata;
	}

	public static GameState DeserializeGameStateFromXML(string path)
	{
		GameState gamedata = null;
		var serializer = new XmlSerializer(typeof(GameState));
		using (var reader = new System.IO.StreamReader(File.GetReadStream(path)))
		{
			gamedata = (GameState)serializer.Deserialize (reader);
		}
		return gamedata;
	}

}

public class XMLSerializableDictionary<KT, VT> : Dictionary<KT, VT>, IXmlSerializable
{
    #region IXmlSerializable Members

    public System.Xml.Schema.XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {
        // A self-closing dictionary element has no end tag, so once the reader steps past it there
        // is nothing more to read.
        bool wasEmpty = reader.IsEmptyElement;
        reader.Read();

        if (wasEmpty)
            return;

        // Each pass consumes one Item from its start tag to its end tag and leaves the reader on
        // the next Item or on the dictionary's end tag.
        while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
        {
            if (reader.Name == "Item")
            {
                reader.Read();
                KT key = default(KT);
                // The type attribute sits on the Key element; Type.GetType returns null when the
                // type or its assembly cannot be found, and the entry is then dropped.
                System.Type keyType = System.Type.GetType(reader.GetAttribute("type"));

                if (keyType != null)
                {
                    reader.Read();
                    key = (KT)new XmlSerializer(keyType).Deserialize(reader);
                    reader.ReadEndElement();

                    // A Value element written for a null value has no attributes, so the key is
                    // stored with VT's default and the empty element is skipped.
                    System.Type valueType = reader.HasAttributes ? System.Type.GetType(reader.GetAttribute("type")) : null;

                    if (valueType != null)
                    {
                        reader.Read();
                        VT value = (VT)new XmlSerializer(valueType).Deserialize(reader);
                        reader.ReadEndElement();

                        // Dictionary.Add throws if the XML holds the same key twice.
                        Add(key, value);
                    }
                    else
                    {
                        Add(key, default(VT));
                        reader.Skip();
                    }
                }
                else
                {
                    // Skips the Key element and then the Value element, dropping the whole entry.
                    reader.Skip();
                    reader.MoveToContent();
                    reader.Skip();
                }

                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        foreach (KeyValuePair<KT, VT> kvp in this)
        {
            KT key = kvp.Key;
            VT value = kvp.Value;

            writer.WriteStartElement("Item");
            writer.WriteStartElement("Key");
            // The runtime type is written instead of KT, so ReadXml can rebuild the same concrete
            // type.
            writer.WriteAttributeString(string.Empty, "type", string.Empty, key.GetType().AssemblyQualifiedName);
            new XmlSerializer(key.GetType()).Serialize(writer, key);
            writer.WriteEndElement();

            writer.WriteStartElement("Value");

            // A null value leaves Value with no type attribute and no content, which ReadXml reads
            // back as VT's default.
            if (value != null)
            {
                writer.WriteAttributeString(string.Empty, "type", string.Empty, value.GetType().AssemblyQualifiedName);
                new XmlSerializer(value.GetType()).Serialize(writer, value);
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }

    #endregion
}
