/*
 * Reads and writes a SaveData object as JSON in data.json under the persistent data path. There
 * are three loaders: a direct file read, a blocking URL fetch, and a coroutine that puts its
 * result in AchievementManager.saveData instead of returning it. Each loader falls back to a fresh
 * SaveData. Saving and resetting overwrite the whole file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using UnityEngine.Networking;

public class DataSaveManager 
{
    string gameDataProjectFilePath = "/StreamingAssets/data.json";

    public void init(SaveData saveData)
    {

    }

    public SaveData LoadGameData2()
    {
        string filePath = "file:///" + Application.persistentDataPath + "/data.json";
        Debug.Log("파일검색:" + filePath);
        WWW www = new WWW(filePath);
        // Spins until the request finishes, so the calling frame stalls for the whole read.
        while (!www.isDone) { }

        String FromJsonData = www.text;
        
        Debug.Log(FromJsonData);
        Debug.Log(FromJsonData != "");
        // Empty text falls through to a default SaveData rather than being parsed.
        if (FromJsonData != "")
        {
            Debug.Log(FromJsonData);
            return JsonUtility.FromJson<SaveData>(FromJsonData);
        }
        else
        {
            return new SaveData();
        }
    }
    /// <summary>
    /// Run this as a coroutine, for example with StartCoroutine. Callers read the result from
    /// AchievementManager.saveData after it completes.
    /// </summary>
    public IEnumerator LoadGameData3(){
        string filePath = "file:///" + Application.persistentDataPath + "/data.json";
        Debug.Log("파일검색:" + filePath);
        UnityWebRequest www = new UnityWebRequest(filePath);
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.SendWebRequest();
        SaveData saveData;

        // On a network or HTTP error, a default SaveData is stored instead of parsing the
        // response.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.isNetworkError);
            saveData = new SaveData();
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            saveData = JsonUtility.FromJson<SaveData>(www.downloadHandler.text);
        }

        // Disposed only after the downloaded text has been parsed, because the buffer belongs to
        // the request.
        www.Dispose();
        AchievementManager.saveData = saveData;
    }
    public SaveData LoadGameData()
    {
        Debug.Log(Application.persistentDataPath + "/data.json");
        string filePath = Application.persistentDataPath + "/data.json";
        // If there is no file yet, a new SaveData is returned, so a first launch starts from
        // defaults.
        if (File.Exists(filePath))
        {
            String FromJsonData = File.ReadAllText(filePath);
            Debug.Log(FromJsonData);
            return JsonUtility.FromJson<SaveData>(FromJsonData);
        }
        else
        {
            return new SaveData();
        }
    }

    public void SaveGameData(SaveData saveData)
    {
        Debug.Log("파일 저장!");

        string ToJsonData = JsonUtility.ToJson(saveData);

        Debug.Log(ToJsonData);

        string filePath = Application.persistentDataPath + "/data.json";
        Debug.Log(Application.persistentDataPath + "/data.json");
        Debug.Log(Application.dataPath + gameDataProjectFilePath);

        //파일 저장
        File.WriteAllText(filePath, ToJsonData);
    }

    public void ResetSaveData()
    {
        SaveData saveData = new SaveData();

        string ToJsonData = JsonUtility.ToJson(saveData);
        // Overwrites the file with a serialized default SaveData, at the same path that
        // SaveGameData writes.
        File.WriteAllText(Application.persistentDataPath + "/data.json", ToJsonData);
    }
}
