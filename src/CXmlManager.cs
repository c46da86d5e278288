using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using UnityEngine;

public class CXmlManager : MonoBehaviour {

	public enum eFile {
		Actions,
		Camera,
		Career,
		CAS,
		Endless,
		News,
		Perks,
		Presets,
		Rewards,
		Shop,
		NUM_FILES
	}

	public void Initialize() {
	}

	public XmlReader GetXmlReader(eFile file) {
		// Try to encrypt xml file when in Unity editor 
		if(Application.isEditor)
			encryptXmlFile(file);

		// Load encrypted xml file from resources
		string fileName = new StringBuilder().Append("Managers/").Append(getFile(file)).ToString();
		// Resources.Load takes the path without the ".xml" extension and relative to a Resources
		// folder; a missing asset yields null and the next line throws.
		TextAsset encryptedXmlFile = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		MemoryStream xmlStream = new MemoryStream(encryptedXmlFile.bytes);

		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		// XmlResolver is null so no external entities or DTDs are fetched while the document
		// loads.
		xmlDocument.Load(xmlStream);
		XmlElement rootElement = xmlDocument.DocumentElement;

		// Inner text contains encryption if there is at most one child node
		if(rootElement.ChildNodes.Count <= 1) {
			string decryptedText = Decrypt(rootElement.InnerText);
			// Assigning InnerXml parses the decrypted text as markup, so it must be well-formed
			// XML fragments or this throws.
			rootElement.InnerXml = decryptedText;
		}

		// Save the decrypted (or already plain) xml file to persistence file on device disk, so the
		// reader below opens this file's content on both paths.
		xmlDocument.Save(getPath("tempDoc.xml"));
		encryptedXmlFile = null;
		xmlStream.Dispose();

		// Return a reader over the decrypted temporary file
		return XmlReader.Create(getPath("tempDoc.xml"));
	}

	// Dispose of temporary (decrypted) file once done reading
	public void DisposeTempDoc() {
		// Every reader shares the one temp file, so call this only after the reader is finished. A
		// second GetXmlReader before disposal overwrites it.
		System.IO.File.Delete(getPath("tempDoc.xml"));
	}

	/// <summary>
	/// This is editor only. It reads the plain source under _Data and writes the encrypted copy
	/// into Resources. A source that already holds only one child node is left as it is.
	/// </summary>
	private void encryptXmlFile(eFile file) {
		// Open xml file as an XML Document
		string dataPath = Application.dataPath + "/_Data/" + getFile(file) + ".xml";
		string resourcePath = Application.dataPath + "/Resources/Managers/" + getFile(file) + ".xml";

		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(dataPath);
		XmlElement rootElement = xmlDocument.DocumentElement;


		// Only encrypt if child nodes are present
		if(rootElement.ChildNodes.Count > 1) {
			string encryptedText = Encrypt(rootElement.InnerXml);
			rootElement.RemoveAll();
			rootElement.InnerText = encryptedText;
			xmlDocument.Save(resourcePath);
		}
	}

	// Return file string based on enumerated file
	private string getFile(eFile file) {
		string fileString = string.Empty;
		if(file == eFile.Actions) {
			fileString = "Actions";
		} else if(file == eFile.Camera) {
			fileString = "Camera";
		} else if(file == eFile.Career) {
			fileString = "Career";
		} else if(file == eFile.CAS) {
			fileString = "CAS";
		} else if(file == eFile.Endless) {
			fileString = "Endless";
		} else if(file == eFile.News) {
			fileString = "News";
		} else if(file == eFile.Perks) {
			fileString = "Perks";
		} else if(file == eFile.Presets) {
			fileString = "Presets";
		} else if(file == eFile.Rewards) {
			fileString = "Rewards";
		} else if(file == eFile.Shop) {
			fileString = "Shop";
		}
		// NUM_FILES or any unmapped value returns an empty string.
		return fileString;
	}

	// Return string representing full path to fileName
	private string getPath(string fileName) {
		string path = new StringBuilder().Append(Application.persistentDataPath).Append("/").Append(fileName).ToString();
		return path;
	}

	// Encryption/decryption functions
	public string Encrypt(string toEncrypt) {
		// The key must be 32 bytes in UTF-8 (AES-256). Encrypt and Decrypt must use the same key,
		// mode and padding.
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("YOUR_32_BYTE_ENCRYPTION_KEY_HERE");
		byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		// ECB encrypts each 16-byte block on its own, with no IV.
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
		return Convert.ToBase64String(resultArray, 0, resultArray.Length);

	}

	public string Decrypt(string toDecrypt) {
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes("YOUR_32_BYTE_ENCRYPTION_KEY_HERE");
		// Input must be valid Base64 or FromBase64String throws. A wrong key or corrupt data
		// throws at TransformFinalBlock on the padding check.
		byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
		return UTF8Encoding.UTF8.GetString(resultArray);
	}
}
