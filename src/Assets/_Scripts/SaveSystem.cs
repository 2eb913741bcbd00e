/*
 * Stores GameData as UTF-8 JSON in a single file, GameData.rad, under
 * Application.persistentDataPath, and reads or deletes that same file.
 */
using UnityEngine;
using System.IO;
using System.Text;

public static class SaveSystem
{
    public static void SaveData (GameStatus gameStatus) {
        Debug.Log("Saving Game Data");
        Debug.Log("Saving (1/6)");
        string path = Application.persistentDataPath + "/GameData.rad";
        Debug.Log("Saving (2/6)");
        // FileMode.Create overwrites any existing save completely.
        FileStream filestream = new FileStream(path, FileMode.Create);
        Debug.Log("Saving (3/6)");
        GameData data = new GameData(gameStatus);
        Debug.Log("Saving (4/6)");
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
        filestream.Write(bytes, 0, bytes.Length);
        Debug.Log("Saving (5/6)");
        filestream.Close();
        Debug.Log("Saving (6/6)");
        Debug.Log("Game Data Saved");
    }

    public static GameData LoadData() {
        Debug.Log("Starting Data Load");
        string path = Application.persistentDataPath + "/GameData.rad";
        Debug.Log("Loading 1/6");
        if(File.Exists(path)) {
            Debug.Log("Loading 2/6");
            Debug.Log("Loading 3/6");
            FileStream filestream = new FileStream(path, FileMode.Open);
            if(filestream.CanRead == false) {
                Debug.Log("No File Stream");
            }
            Debug.Log("Loading 4/6");
            StreamReader reader = new StreamReader(filestream, Encoding.UTF8);
            // Reads the whole file and deserializes it with JsonUtility. The result is returned
            // even when the stream reports that it cannot be read.
            GameData data = JsonUtility.FromJson<GameData>(reader.ReadToEnd());
            Debug.Log("Loading 5/6");
            reader.Close();
            Debug.Log("Saving (6/6)");
            Debug.Log("Game Loaded");
            return data;
        } else {
            Debug.LogError("Save file not found in " + path);
            // A missing file gives null, which GameStatus.Load treats as "no save".
            return null;
        }
    }

    public static void DeleteData() {
        string path = Application.persistentDataPath + "/GameData.rad";
        // File.Delete does not throw when the file does not exist.
        File.Delete(path);
        Debug.Log("File Deleted");
    }
}
