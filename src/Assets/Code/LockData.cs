/*
 * Stores three unlock flags and saves them to global.aoc as a versioned XML string inside a small
 * binary wrapper. LoadLockData unwraps the string and applies it through ReadFromXml. If the file
 * is missing or any step throws, it falls back to all-locked defaults. SaveLockData runs the same
 * path in reverse and overwrites the file.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

public class LockData {
	/// <summary>
	/// Every save writes this value, and ReadFromXml ignores any file stamped with a higher one.
	/// </summary>
	private const float CURRENT_VERSION = 1.2f;

	public bool QuickStartUnlocked;
	public bool MeanModeUnlocked;
	public bool DevCommentaryUnlocked;

	public LockData () {}

	public string SaveToXml () {
		StringBuilder stringBuilder = new StringBuilder();
		using (XmlWriter writer = XmlWriter.Create (stringBuilder)) {
			writer.WriteStartDocument ();
			writer.WriteStartElement ("lockData");
			writer.WriteAttributeString ("version", CURRENT_VERSION.ToString());
			writer.WriteAttributeString ("QuickStartUnlocked", QuickStartUnlocked.ToString());
			writer.WriteAttributeString ("MeanModeUnlocked", MeanModeUnlocked.ToString());
			writer.WriteAttributeString ("DevCommentaryUnlocked", DevCommentaryUnlocked.ToString());
			writer.WriteEndElement ();
			writer.WriteEndDocument ();
		}
		return stringBuilder.ToString ();
	}

	public void ReadFromXml (String xmlString) {
		var doc = new XmlDocument();
		doc.LoadXml(xmlString);

		XmlElement xmlLockData = doc.DocumentElement;
		
		// A file with no version attribute counts as version 1.0, so it is still read.
		float lockDataVersion = 1.0f;
		if (xmlLockData.HasAttribute("version")) {
			lockDataVersion = Util.ParseFloat(xmlLockData.Attributes["version"].Value);
		}

		if (lockDataVersion > CURRENT_VERSION) {
			// This can happen if the end user is trying to downgrade.  Unexpected things might happen if we try to read in new data the way the old code expects it.
			return;
		}

		// Each flag is read only when its attribute is present, so a missing one stays false.
		// bool.Parse throws on any text other than True or False.
		if (xmlLockData.HasAttribute("QuickStartUnlocked")) {
			QuickStartUnlocked = bool.Parse (xmlLockData.Attributes["QuickStartUnlocked"].Value);
		}
		if (xmlLockData.HasAttribute("MeanModeUnlocked")) {
			MeanModeUnlocked = bool.Parse (xmlLockData.Attributes["MeanModeUnlocked"].Value);
		}
		if (xmlLockData.HasAttribute("DevCommentaryUnlocked")) {
			DevCommentaryUnlocked = bool.Parse (xmlLockData.Attributes["DevCommentaryUnlocked"].Value);
		}
	}

	public static LockData LoadLockData () {
		string path = Application.persistentDataPath + "/global.aoc";
		
		if (File.Exists(path)) {
			try {
				FileStream file = File.Open(path, FileMode.Open);
				string lockDataString = ReadSerializedString (file);
				file.Close();

				LockData result = new LockData ();
				result.ReadFromXml (lockDataString);
				return result;
			} catch {
				return new LockData ();
			}
		} else {
			return new LockData ();
		}
	}
	public static void SaveLockData (LockData lockData) {

		string lockDataString = lockData.SaveToXml ();

		string path = Application.persistentDataPath + "/global.aoc";
			
		// File.Create truncates any existing file, so the old unlock state is replaced outright.
		var file = File.Create(path);
		WriteSerializedString (file, lockDataString);
		file.Close();
	}

	// Reads a single string stored in the binary serialization stream layout used by existing save files.
	private static string ReadSerializedString (Stream stream) {
		BinaryReader reader = new BinaryReader (stream, Encoding.UTF8);
		if (reader.ReadByte () != 0) {
			throw new InvalidDataException ();
		}
		// These 16 bytes are the four Int32 values that WriteSerializedString writes after the
		// leading zero, and they are not checked.
		reader.ReadBytes (16);
		if (reader.ReadByte () != 6) {
			throw new InvalidDataException ();
		}
		// This skips the Int32 written as 1 and reads the length-prefixed string. The trailing
		// byte 11 is never read.
		reader.ReadInt32 ();
		return reader.ReadString ();
	}

	// Writes a single string in the same layout, so older builds can still read the file.
	private static void WriteSerializedString (Stream stream, string value) {
		BinaryWriter writer = new BinaryWriter (stream, Encoding.UTF8);
		writer.Write ((byte) 0);
		writer.Write (1);
		writer.Write (-1);
		writer.Write (1);
		writer.Write (0);
		writer.Write ((byte) 6);
		writer.Write (1);
		writer.Write (value);
		writer.Write ((byte) 11);
		writer.Flush ();
	}
}
