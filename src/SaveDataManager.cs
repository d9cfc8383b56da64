using System.IO;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveDataManager : MonoBehaviour
{

	#region Variables & Properties
	public static SaveDataManager Instance;
	public bool ClearSaveData;
	public AnalyticsStore PlayerAnalytics = new AnalyticsStore();
	public SettingsStore PlayerSettings = new SettingsStore(true, true, GameManager.ControlMethods.Joystick);
	private string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
	private int IterationLimit = 500;

	/* Unfortunate workaround to have a single plugin function for zero cost playerprefs encryption */
	/* Key = PlayerPref Name (Ex. SavedData_Levels)	*/
	/* Value = Encrypted Player Pref Data 			*/
	private Dictionary<string, string> EncryptedTokenData = new Dictionary<string, string>();

	/* Used for PlayerPref KEYs */
	public enum SaveDataTypes { SavedData_Levels, SavedData_Settings, SavedData_Analytics};
	#endregion
	#region Public Functions
	void Awake()
	{
		// A later instance keeps the existing one rather than replacing it.
		Instance = Instance == null ? this : Instance;
		// Before the other managers read their saved values.
		if (ClearSaveData)
		{
			DeleteSaveData();
		}
	}

    public void Start()
    {
        LoadData();
    }

	public void DeleteSaveData()
	{
		Debug.Log("Clearing all saved data!");
		// Once every key is gone, LoadData finds empty strings and falls back to default stores,
		// and SaveData then writes those defaults back.
		PlayerPrefs.DeleteAll();
        LoadData();
        SaveData();
	}

	public void SaveEncryptedString(SaveDataTypes KeyName, string Data)
	{
		string strKey = KeyName.ToString();
		PlayerPrefs.SetString(strKey, Data);

		#region Keeps track of every PlayerPref encrypted (Used for plugin side of encryption)
		if (!EncryptedTokenData.ContainsKey(strKey))
		{
			EncryptedTokenData.Add(strKey, Data);
		}
		else
		{
			EncryptedTokenData[strKey] = Data;
		}
	    #endregion	
	}

	public void SaveSingle(SaveDataTypes SelectedSave)
	{
        string saveString = string.Empty;
        // SavedData_Levels has no case here, so saveString stays empty and nothing is written for
        // it.
        switch (SelectedSave)
        {
            case SaveDataTypes.SavedData_Settings:
                {
                    saveString = EncryptData(PlayerSettings);
                    break;
                }
            case SaveDataTypes.SavedData_Analytics:
                {
                    saveString = EncryptData(PlayerAnalytics);
                    break;
                }
        }

        if(!string.IsNullOrEmpty(saveString))
        {
            SaveEncryptedString(SelectedSave, saveString);
        }
	}

	public void SaveData()
	{
        try
        {
            SaveEncryptedString(SaveDataTypes.SavedData_Settings, EncryptData(PlayerSettings));
            SaveEncryptedString(SaveDataTypes.SavedData_Analytics, EncryptData(PlayerAnalytics));
        }
        catch(PlayerPrefsException save)
        {
            Debug.Log("Failed to save PlayerPrefs! Reason: " + save.Message);
            throw;
        }
    }

	public void LoadData()
	{
        try
        {
            // An absent key reads as an empty string, which DecryptString turns into the supplied
            // default. Format and serialization errors that DecryptString rethrows are not caught
            // here and reach the caller.
            PlayerSettings = (SettingsStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_Settings.ToString(), string.Empty), new SettingsStore(true, true, GameManager.ControlMethods.Joystick));
            PlayerAnalytics = (AnalyticsStore)DecryptString(PlayerPrefs.GetString(SaveDataTypes.SavedData_Analytics.ToString(), string.Empty), new AnalyticsStore());
        }
        catch(PlayerPrefsException load)
        {
            Debug.Log("Failed to load PlayerPrefs! Reason: " + load.Message);
            throw;
        }
        
    }
	#endregion
	#region Encryption Functions	 
	public string EncryptData(object SessionData)
	{
		BinaryFormatter Formatter = new BinaryFormatter();
		MemoryStream toWriteTo = new MemoryStream();

		try
		{
			Formatter.Serialize(toWriteTo, SessionData);
			string base64Data = string.Empty;
			try
			{
				// GetBuffer returns the stream's whole internal array, which can be longer than
				// the bytes the serializer wrote.
				base64Data = System.Convert.ToBase64String(toWriteTo.GetBuffer());
			}
			catch (System.FormatException f)
			{
				Debug.Log("Current inventory is corrupted! It was not possible to convert the inventory to Base64 format! " + f.Message);
			}
			if (!string.IsNullOrEmpty(base64Data))
			{
				// Long strings are XORed only at every iterations-th character. For length 1200,
				// iterations = 1200/500 = 2 and newLength = 600, so indices 0, 2, …, 1198 change.
				// Under 500 characters, every character is XORed. The integer division already
				// floors before the Mathf calls.
				int iterations = base64Data.Length >= IterationLimit ? Mathf.FloorToInt(base64Data.Length / IterationLimit) : 1;
				int newLength = Mathf.CeilToInt(base64Data.Length / iterations);

                StringBuilder temporaryBuilder = new StringBuilder(base64Data);
                for (int i = 0; i < newLength; i++)
                {
                    // The key index is the character's position in the string, so the same
                    // position always meets the same key character.
                    temporaryBuilder[i * iterations] = (char)(base64Data[i * iterations] ^ EncryptionKey[(i * iterations) % EncryptionKey.Length]);
                }
                string newData = temporaryBuilder.ToString();
                // Escaping keeps the XORed characters, which can be control or non-ASCII
                // characters, as plain text in PlayerPrefs.
                return WWW.EscapeURL(newData);
			}
		}
		catch (SerializationException p)
		{
			Debug.Log("Save data serialization failed! Reason: " + p.Message);
		}
		return string.Empty;
	}

	public object DecryptString(string LoadedRawData, object DefaultReturnVal)
	{
		LoadedRawData = WWW.UnEscapeURL(LoadedRawData);
		// The step and count are derived from the unescaped length just as in EncryptData. XORing
		// the same positions with the same key characters a second time restores the Base64 text.
		int iterations = LoadedRawData.Length >= IterationLimit ? Mathf.FloorToInt(LoadedRawData.Length / IterationLimit) : 1;
		int newLength = Mathf.CeilToInt(LoadedRawData.Length / iterations);

        StringBuilder temporaryBuilder = new StringBuilder(LoadedRawData);
        for (int i = 0; i < newLength; i++)
        {
            temporaryBuilder[i * iterations] = (char)(LoadedRawData[i * iterations] ^ EncryptionKey[(i * iterations) % EncryptionKey.Length]);
        }

        string base64Data = temporaryBuilder.ToString();
        if (!string.IsNullOrEmpty(base64Data))
		{
			try
			{
				BinaryFormatter Formatter = new BinaryFormatter();
				MemoryStream toReadFrom = null;
				try
				{
					toReadFrom = new MemoryStream(System.Convert.FromBase64String(base64Data));
                }
                catch (System.FormatException p)
				{
					Debug.Log("Load data serialization failed! Reason: " + p.Message);
					throw;
				}
				return Formatter.Deserialize(toReadFrom);
			}
			catch (SerializationException p)
			{
				Debug.Log("Load data serialization failed! Reason: " + p.Message);
				throw;
			}
		}
		// Reached only when the input is empty, for example a missing PlayerPrefs key.
		return DefaultReturnVal;
	}
	#endregion	
}
