/*
 * Saves, loads and deletes an object as binary or JSON, stored either in a file under the
 * persistent data path or as a PlayerPrefs string. Instead of letting exceptions escape, Save and
 * Delete return false and Load returns the type's default value, so a missing save and an
 * unreadable one both yield default. Load checks DoesSaveGameExist first. The format and container
 * passed to Load must match those used by Save, since binary data in PlayerPrefs is stored as
 * Base64 text.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

public static class SaveGameHelper
{
    // filenameOrPlayerPrefsKey : the name of the file, or the key of the playerskey for the container
    public static bool Save(object objectToSave, SaveGameFormat format, SaveGameContainer container, string filenameOrPlayerPrefsKey)
    {
        try
        {
            if (format == SaveGameFormat.Binary)
            {
                // BinaryFormatter needs the object's type to be marked serializable; otherwise
                // Serialize throws and Save returns false.
                var bf = new BinaryFormatter();

                if (container == SaveGameContainer.File)
                {
                    var path = GetSavePath(filenameOrPlayerPrefsKey);
                    // FileMode.Create truncates any existing file, so a shorter new save leaves no
                    // old bytes behind.
                    using (var file = new FileStream(path, FileMode.Create))
                    {
                        bf.Serialize(file, objectToSave);
                    }
                }
                else if (container == SaveGameContainer.PlayerPrefs)
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        bf.Serialize(memoryStream, objectToSave);
                        byte[] data = memoryStream.ToArray();

                        // PlayerPrefs only stores strings, so the bytes are Base64-encoded; Load
                        // reverses this with FromBase64String.
                        string saveAsString = Convert.ToBase64String(data);

                        PlayerPrefs.SetString(filenameOrPlayerPrefsKey, saveAsString);
                        // Writes PlayerPrefs to disk now instead of waiting for the application to
                        // quit.
                        PlayerPrefs.Save();
                    }
                }
                else
                {
                    throw new Exception("container unknown");
                }
            }
            else if (format == SaveGameFormat.JSON)
            {
                // JsonUtility serializes the public and SerializeField fields, and the same JSON
                // text goes to either container.
                var dataAsJson = JsonUtility.ToJson(objectToSave);

                if (container == SaveGameContainer.File)
                {
                    var path = GetSavePath(filenameOrPlayerPrefsKey);
                    File.WriteAllText(path, dataAsJson);
                }
                else if (container == SaveGameContainer.PlayerPrefs)
                {
                    PlayerPrefs.SetString(filenameOrPlayerPrefsKey, dataAsJson);
                }
                else
                {
                    throw new Exception("container unknown");
                }
            }
            else
            {
                throw new Exception("format unknown");
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    public static T Load<T>(SaveGameFormat format, SaveGameContainer container, string filenameOrPlayerPrefsKey)
    {
        if (!DoesSaveGameExist(container, filenameOrPlayerPrefsKey))
        {
            // A missing save returns default, which is null for reference types and zero values
            // for structs.
            return default(T);
        }

        try
        {
            if (container == SaveGameContainer.File)
            {
                var path = GetSavePath(filenameOrPlayerPrefsKey);

                if (format == SaveGameFormat.Binary)
                {
                    var bf = new BinaryFormatter();
                    using (var file = new FileStream(path, FileMode.Open))
                    {
                        // A stored object of a different type makes the cast throw, which the
                        // catch turns into default.
                        return (T)bf.Deserialize(file);
                    }
                }
                else if (format == SaveGameFormat.JSON)
                {
                    var dataAsJson = File.ReadAllText(path, Encoding.UTF8);
                    return JsonUtility.FromJson<T>(dataAsJson);
                }
                else
                {
                    throw new Exception("format unknown");
                }
            }
            else if (container == SaveGameContainer.PlayerPrefs)
            {
                string saveAsString = PlayerPrefs.GetString(filenameOrPlayerPrefsKey);

                if (format == SaveGameFormat.Binary)
                {
                    byte[] data = Convert.FromBase64String(saveAsString);

                    var bf = new BinaryFormatter();
                    using (Stream stream = new MemoryStream(data))
                    {
                        return (T)bf.Deserialize(stream);
                    }                    
                }
                else if (format == SaveGameFormat.JSON)
                {
                    return JsonUtility.FromJson<T>(saveAsString);
                }
                else
                {
                    throw new Exception("format unknown");
                }
            }
            else
            {
                throw new Exception("container unknown");
            }
        }
        catch (Exception)
        {
            return default(T);
        }
    }

    public static bool Delete(SaveGameContainer container, string filenameOrPlayerPrefsKey)
    {
        try
        {
            if (container == SaveGameContainer.File)
            {
                // File.Delete does not throw when the file is absent, so deleting a missing save
                // still returns true.
                File.Delete(GetSavePath(filenameOrPlayerPrefsKey));
            }
            else if (container == SaveGameContainer.PlayerPrefs)
            {
                PlayerPrefs.DeleteKey(filenameOrPlayerPrefsKey);
                PlayerPrefs.Save();
            }
            else
            {
                throw new Exception("container unknown");
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    public static bool DoesSaveGameExist(SaveGameContainer container, string filenameOrPlayerPrefsKey)
    {
        if (container == SaveGameContainer.File)
        {
            return File.Exists(GetSavePath(filenameOrPlayerPrefsKey));
        }
        else if (container == SaveGameContainer.PlayerPrefs)
        {
            return PlayerPrefs.HasKey(filenameOrPlayerPrefsKey);
        }
        else
        {
            // Unlike the other methods, this throws for an unknown container, and Load calls it
            // outside its try block, so the exception reaches Load's caller.
            throw new Exception("container unknown");
        }
    }

    // Private
    private static string GetSavePath(string filename)
    {
        // Every file save lives directly under Application.persistentDataPath, so save.dat becomes
        // persistentDataPath/save.dat.
        return Path.Combine(Application.persistentDataPath, filename);
    }
}
