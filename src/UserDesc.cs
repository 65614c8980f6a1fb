/*
 * Describes one user account: names, login, role and the codes of the contents the user may open,
 * along with the helpers that encrypt and decrypt passwords with the key from Settings. An
 * encrypted password is stored as "cipher|iv", where the iv is 32 random bytes in Base64, and
 * UnCryptPassword splits on that '|' to reverse CryptPassword. GetContenusInString writes the
 * allowed codes as a comma-separated string in the same form the second constructor reads.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;
using ContentSystem;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using MimeVex;

public class UserDesc
{
    public string prenom;
    public string nom;
    public string username;
    public string password;
    public string cryptedPassword;
    public List<string> mContenusAutorises = new List<string>();

    public string role;

    public UserDesc(string _prenom, string _nom, string _username, string _password, string _cryptedPassword, string _role, string[] _contenus)
    {
        // First and last names are lowercased, so a null name throws NullReferenceException.
        prenom = _prenom.ToLower();
        nom = _nom.ToLower();
        username = _username;
        password = _password;
        cryptedPassword = _cryptedPassword;
        role = _role;
        mContenusAutorises.Clear();
        if(_contenus != null)
        {
            foreach(string codeContent in _contenus)
            {
                // Empty or null codes are dropped here, while the comma-separated constructor
                // keeps the empty entries that doubled commas produce.
                if(!string.IsNullOrEmpty(codeContent))
                    mContenusAutorises.Add(codeContent);
            }
        }
    }

    // From user files via api file
    public UserDesc(string _prenom, string _nom, string _username, string _cryptedPassword, string _role, string _contenus)
    {
        prenom = _prenom.ToLower();
        nom = _nom.ToLower();
        username = _username;
        cryptedPassword = _cryptedPassword;
        role = _role;
        string[] contenusTabs = _contenus != null ? _contenus.Split(',') : null;
        
        mContenusAutorises.Clear();

        if(!string.IsNullOrEmpty(_contenus))
        {
            foreach(string codeContent in contenusTabs)
            {
                mContenusAutorises.Add(codeContent);
            }
        }
    }

    //--------------------------------------------------------------------
    // CRYPT FUNCTION
    //--------------------------------------------------------------------
    public static string UnCryptPassword(string cryptedPassword)
    {
        string key = Settings.ApiUsersCryptPassword;
        // Returns "ERROR PASSWORD" unless there are exactly two parts, so the cipher text itself
        // must not contain '|'.
        string[] tabsPasswordAndIv = cryptedPassword.Split('|');
        if(tabsPasswordAndIv.Length == 2)
        {
            string encryptedMsg = tabsPasswordAndIv[0];
            string iv = tabsPasswordAndIv[1];
            byte[] base64Bytes = System.Convert.FromBase64String(iv);
            string ivString = System.Text.Encoding.UTF8.GetString(base64Bytes);  					
            // The first part must be Base64; the iv goes to DecryptRJ256 as the same Base64 text
            // CryptPassword passed in.
            string decryptedMsg = DataEncryptor.DecryptRJ256(Convert.FromBase64String(encryptedMsg), key, iv);
            return decryptedMsg;
        }
        else
        {
            Debug.LogError("UnCryptPassword error: invalid crypted password format");
            return "ERROR PASSWORD";
        }
    }

    public static string CryptPassword(string uncryptedPassword)
    {

 
            UTF8Encoding utfE = new UTF8Encoding();
            // A new random iv on every call, so encrypting the same password twice gives different
            // strings.
            string IVString = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

            string output = DataEncryptor.EncryptRJ256(utfE.GetBytes(uncryptedPassword), Settings.ApiUsersCryptPassword, IVString);
            output = output + "|" + IVString;
     
            return output;
    }

    public string GetContenusInString()
    {
		string ret = string.Empty;
		foreach(string codeContent in mContenusAutorises)
		{
			ret += (ret == string.Empty ? string.Empty : ",") + codeContent;
        }
		return ret;
	}
}
