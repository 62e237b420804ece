/*
 * Writes and reads one save part with BinaryFormatter, and reads the older single-file save. A
 * missing file or a failed deserialization gives null instead of an exception, and
 * LoadedDataChecker then replaces it with defaults.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;

using UnityEngine;

public static class SaveReadWrite
{
    /// <summary>
    /// Each bad path only logs a warning and returns, leaving any existing file in place. A
    /// serialization error is not caught here, and it leaves SaveCoroutine before OnSave(true).
    /// </summary>
    public static void WriteSavedFile<T>(string directory, string filePath, BinaryFormatter binaryFormatter, T savedData) where T : class, IVersionable, new()
    {
        if (string.IsNullOrEmpty(directory))
        {
            Debug.LogWarning("Can't WriteSavedFile, the directory path is null");
            return;
        }

        if (!Directory.Exists(directory))
        {
            Debug.LogWarning("Can't WriteSavedFile, the directory does not exist : " + directory);
            return;
        }

        if (string.IsNullOrEmpty(filePath))
        {
            Debug.LogWarning("Can't WriteSavedFile, the file path is null");
            return;
        }

        // The old file is removed and a new one created, so the file is fully replaced rather than
        // partly overwritten.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        FileStream fileStream = File.Create(filePath);

        binaryFormatter.Serialize(fileStream, savedData);
        fileStream.Close();

        Debug.Log("Save Completed for : " + filePath);

    }


    public static T ReadSavedFile<T>(string filePath, BinaryFormatter binaryFormatter) where T : class, IVersionable, new()
    {
        if (File.Exists(filePath))
        {
            FileStream fileStream = File.Open(filePath, FileMode.Open);

            T loadedData = null;

            try
            {
                // "as T" also gives null when the file holds another type; the stream is closed
                // either way.
                loadedData = binaryFormatter.Deserialize(fileStream) as T;
            }
            catch (System.Exception exception)
            {
                Debug.LogWarning(exception.Message);
            }


            fileStream.Close();

            // Logged even when deserialization failed.
            Debug.Log("Load Completed for : " + filePath);

            return loadedData;
        }
        else
        {
            Debug.Log("Can't load, file does not exist : " + filePath);
        }

        return null;
    }

    public static GameDatas TryLoadOldGameDatas(GameDatas gameDatas, BinaryFormatter binaryFormatter)
    {
        // Looked for directly under persistentDataPath, outside the per-user folder.
        string defaultSavePath = Application.persistentDataPath + "/save.inch";

        if (File.Exists(defaultSavePath))
        {
            Debug.LogWarning("Save data does not exist, but a save from previous version as been found, loading it...");

            FileStream fileStream = File.Open(defaultSavePath, FileMode.Open);

            GameDatas loadedData = null;

            try
            {
                loadedData = binaryFormatter.Deserialize(fileStream) as GameDatas;
            }
            catch (System.Exception exception)
            {
                Debug.LogWarning(exception.Message);
            }


            fileStream.Close();

            Debug.Log("Load Completed for : " + defaultSavePath);

            // An unreadable old save hands back the data passed in, unchanged.
            if (loadedData == null)
            {
                return gameDatas;
            }

            return loadedData;
        }

        return gameDatas;
    }
}
