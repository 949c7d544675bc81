/*
 * Writes game state to binary files in the configured save folder and reads them back. SavedGame
 * snapshots a map through the serializable settings structs, plus turn and player data.
 * SaveGamesManager serializes it with a BinaryFormatter whose surrogate handles Vector3Int.
 * Loading reads every file in the folder on a worker thread, refuses unlisted types through
 * SavedGameBinder, and fills savedGames newest first. A successful save, manual or automatic,
 * becomes SavedGame.current, and deleting removes both the list entry and the file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Hexamap;


public static class SaveGamesManager
{
    /// <summary>
    /// Keyed by SaveTime and ordered newest first by DescendedDateComparer, so Values[0] is the
    /// most recent save and Delete(int) indexes into this order. Keys must be unique, because
    /// SortedList.Add throws on a second save with the same SaveTime.
    /// </summary>
    public static SortedList<DateTime, SavedGame> savedGames = new SortedList<DateTime, SavedGame>(new DescendedDateComparer());
    /// <summary>  
    /// Save the Game 
    /// </summary>
    /// <param name="saveGameName">The Save Name</param>
    /// <returns>true if everything is okay</returns>
    public static bool SaveGame(string saveGameName, string escenario, Mapa mapa, Jugador[] jugadores, int turno, int accionesTurnoActual, int jugadorActual, int miJugador, int i = -1)
    {
        // SaveTime is taken here, when the snapshot is built, not when the write finishes.
        SavedGame save = new SavedGame(saveGameName, escenario, mapa, jugadores, turno, accionesTurnoActual, jugadorActual, miJugador);

        BinaryFormatter bf = new BinaryFormatter();
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        Vector3IntSerializationSurrogate vector3SS = new Vector3IntSerializationSurrogate();
        // The surrogate makes the formatter write each Vector3Int as its three ints x, y and z.
        // Loading registers the same surrogate, so both sides must stay in step.
        surrogateSelector.AddSurrogate(typeof(Vector3Int), new StreamingContext(StreamingContextStates.All), vector3SS);
        bf.SurrogateSelector = surrogateSelector;
        try
        {
            if (!Directory.Exists(SettingsManager.Instance.SavePath))
                Directory.CreateDirectory(SettingsManager.Instance.SavePath);
            // FileMode.Create overwrites any file of the same name, so saving twice under one name
            // keeps only the latest state.
            using (FileStream file = File.Open(SettingsManager.Instance.SavePath + "/" + save.saveGameName, FileMode.Create, FileAccess.ReadWrite))
            {
                Debug.Log("Serializing");
                bf.Serialize(file, save);
                Debug.Log("Serialized");
            }

            // Set only after the file is fully written; on any exception the method returns false
            // and current keeps its previous value.
            SavedGame.current = save;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>  
    /// Load all saved games and stores it in to "savedGames"
    /// </summary>
    /// <returns>returns true if everything is going ok</returns>
    public static async Task<bool> LoadAllGamesAsync()
    {
        // Copy taken with the same descending comparer, so a failure before or during loading can
        // put the list back as it was.
        var oldSavedGames = new SortedList<DateTime, SavedGame>(savedGames, savedGames.Comparer);

        try
        {

            // Throws if the save folder does not exist; that lands in the outer catch, which
            // restores the old list and returns false.
            String[] fileNames = Directory.GetFiles(SettingsManager.Instance.SavePath);

            BinaryFormatter bf = new BinaryFormatter();
            SurrogateSelector surrogateSelector = new SurrogateSelector();
            Vector3IntSerializationSurrogate vector3SS = new Vector3IntSerializationSurrogate();
            surrogateSelector.AddSurrogate(typeof(Vector3Int), new StreamingContext(StreamingContextStates.All), vector3SS);
            bf.SurrogateSelector = surrogateSelector;
            // Applies to every Deserialize call below; a file naming any other type throws inside
            // the per-file try and is skipped.
            bf.Binder = new SavedGameBinder();

            await Task.Run(() =>
            {
                // The list is cleared and refilled on the worker thread, so until the returned
                // task completes it may be empty or only partly filled.
                savedGames.Clear();
                foreach (string file in fileNames)
                {
                    try
                    {
                        using (FileStream data = File.Open(file, FileMode.Open))
                        {
                            SavedGame save = (SavedGame)bf.Deserialize(data);

                            // A file whose SaveTime equals one already added makes Add throw; like
                            // a file that fails to deserialize, it is logged and skipped without
                            // stopping the loop.
                            savedGames.Add(save.SaveTime, save);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("File:" + file + " is not a saveGame or is corrupted");
                        Debug.LogException(e);
                    }
                }
            });

            // True even when some files were skipped; only a failure outside the per-file try
            // returns false.
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            savedGames = oldSavedGames;
            return false;
        }
    }

    public static async Task<bool> AutoSaveAsync(string escenario, Mapa mapa, Jugador[] jugadores, int turno, int accionesTurnoActual, int jugadorActual, int miJugador, int i = -1)
    {
        // Every autosave uses the fixed name autoSave, so each one overwrites the previous
        // autosave file and also becomes current.
        SavedGame save = new SavedGame("autoSave", escenario, mapa, jugadores, turno, accionesTurnoActual, jugadorActual, miJugador);

        BinaryFormatter bf = new BinaryFormatter();
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        Vector3IntSerializationSurrogate vector3SS = new Vector3IntSerializationSurrogate();
        surrogateSelector.AddSurrogate(typeof(Vector3Int), new StreamingContext(StreamingContextStates.All), vector3SS);
        bf.SurrogateSelector = surrogateSelector;
        // Unlike SaveGame, the file write runs off the calling thread inside SerializeSaveAsync.
        return await SerializeSaveAsync(bf, save);
    }

    private static async Task<bool> SerializeSaveAsync(BinaryFormatter bf, SavedGame save)
    {

        try
        {
            // The folder path is read before Task.Run, although the worker still reads
            // SettingsManager.Instance for its directory check.
            string saveFolderPath = SettingsManager.Instance.SavePath;
            //Hebra se lanza para guardar usando serialización
            await Task.Run(() =>
        {
            if (!Directory.Exists(SettingsManager.Instance.SavePath))
            {
                Directory.CreateDirectory(SettingsManager.Instance.SavePath);
            }
            using (FileStream file = File.Open(saveFolderPath + "/" + save.saveGameName, FileMode.Create, FileAccess.ReadWrite))
            {
                bf.Serialize(file, save);
            }
        });

            // Reached only when the awaited write finished without exception; a failure inside the
            // task is rethrown by await and caught below.
            SavedGame.current = save;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }
    /// <summary>  
    /// Clear current game. 
    /// <summary>
    public static void ClearCurrentGame()
    {
        SavedGame.current = null;
    }

    /// <summary>  
    /// Delete the selected game
    /// <summary>
    /// <param>Index of the game in the list </param>
    public static bool Delete(int index)
    {
        Debug.Log("SaveLoad::Delete");
        Debug.Log("Deleting index: " + index);
        // The index follows the newest-first order of savedGames; an index out of range throws
        // here, before the try in the other overload.
        return Delete(savedGames.Values[index]);
    }

    public static bool Delete(SavedGame save)
    {
        // Removed from the list first, so the entry is gone even if deleting the file then fails
        // and false is returned.
        savedGames.Remove(save.SaveTime);
        try
        {
            // A save read from the folder names its own file; only that name is kept, inside the folder.
            if (File.Exists(SettingsManager.Instance.SavePath + "/" + Path.GetFileName(save.saveGameName)))
                File.Delete(SettingsManager.Instance.SavePath + "/" + Path.GetFileName(save.saveGameName));
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }
}

[Serializable]
class DescendedDateComparer : IComparer<DateTime>
{
    /// <summary>
    /// Negates the default comparison. If x is earlier than y, the default gives a negative value
    /// and this returns a positive one, so later dates sort first.
    /// </summary>
    public int Compare(DateTime x, DateTime y)
    {
        int result = Comparer<DateTime>.Default.Compare(x, y);
        return 0 - result; // invert the order
    }
}

public class Vector3IntSerializationSurrogate : ISerializationSurrogate
{

    // Method called to serialize a Vector3Int object
    public void GetObjectData(System.Object obj,
                              SerializationInfo info, StreamingContext context)
    {

        // Unboxes a copy of the struct and stores each component under the keys x, y and z that
        // SetObjectData reads back.
        Vector3Int v3 = (Vector3Int)obj;
        info.AddValue("x", v3.x);
        info.AddValue("y", v3.y);
        info.AddValue("z", v3.z);
    }

    // Method called to deserialize a Vector3Int object
    public System.Object
       SetObjectData(System.Object obj, SerializationInfo info,
       StreamingContext context, ISurrogateSelector selector)
    {

        // Vector3Int is a struct, so setting fields on v3 changes only this copy; returning the
        // boxed copy is what hands the filled value back to the formatter.
        Vector3Int v3 = (Vector3Int)obj;
        v3.x = (int)info.GetValue("x", typeof(int));
        v3.y = (int)info.GetValue("y", typeof(int));
        v3.z = (int)info.GetValue("z", typeof(int));
        obj = v3;
        return obj;
    }
}

// Reads back only the types a saved game holds; any other type in a file of the save folder is refused.
class SavedGameBinder : SerializationBinder
{
    /// <summary>
    /// Every generic and tuple type used by the fields of SavedGame and its nested structs must be
    /// listed here, including the comparer type the Vector3Int dictionary is built with. Adding a
    /// field of a new type to a saved game means adding that type as well.
    /// </summary>
    static readonly HashSet<Type> savedGameTypes = new HashSet<Type> { typeof(SavedGame), typeof(Jugador),
        typeof(SerializableMapSettings), typeof(SerializableBiome), typeof(Vector3Int), typeof(List<Vector3Int>),
        typeof(Dictionary<Vector3Int, Vector3Int>), typeof(KeyValuePair<Vector3Int, Vector3Int>),
        EqualityComparer<Vector3Int>.Default.GetType(), typeof(List<SerializableBiome>),
        typeof((string, int, int, int)), typeof(List<(string type, int distribution, int quantity, int order)>) };

    public override Type BindToType(string assemblyName, string typeName)
    {
        // Type.GetType returns null for a name it cannot resolve; null is not in the set, so
        // unresolved names are refused the same way as unlisted ones.
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (!savedGameTypes.Contains(type))
            throw new SerializationException("Type " + typeName + " is not part of a saved game");
        return type;
    }
}

[Serializable]
public struct SerializableMapSettings
{
    public int worldLimitSize;
    public int seed;
    public string shape;
    public List<SerializableBiome> SerializableBiomes;

    /// <summary>
    /// Flattens the map settings into strings, ints and lists that the binder accepts: the shape is
    /// kept as its ToString text, and each biome is converted through SerializableBiome.
    /// </summary>
    public SerializableMapSettings(SettingsMap settingsToSave)
    {
        this.worldLimitSize = settingsToSave.WorldLimitSize;
        this.seed = settingsToSave.Seed;
        this.shape = settingsToSave.Shape.ToString();
        this.SerializableBiomes = new List<SerializableBiome>();
        foreach (SettingsBiome biome in settingsToSave.SettingsBiome)
        {
            this.SerializableBiomes.Add(new SerializableBiome(biome));
        }
    }
}
[Serializable]
public struct SerializableBiome
{
    //Biome Atributes
    public string uuid;
    public string name;
    public int minimumTileCount;
    /// <summary>
    /// Each landform is a named tuple with its type text first. Tuple element names do not exist at
    /// runtime, so the binder's entries for the unnamed tuple and this list type cover it.
    /// </summary>
    public List<(string type, int distribution, int quantity, int order)> SerializableLandForms;

    public SerializableBiome(SettingsBiome biome)
    {
        this.uuid = biome.UUID;
        this.name = biome.Name;
        this.minimumTileCount = biome.MinimumTilesCount;
        this.SerializableLandForms = new List<(string type, int distribution, int quantity, int order)>();
        foreach (SettingsLandform landForm in biome.Landforms)
        {
            this.SerializableLandForms.Add((landForm.Type.ToString(), landForm.Distribution, landForm.Quantity, landForm.Order));
        }
    }
}
/// <summary>
/// Snapshot of one game. The map settings, hex info and bolsas come from the Mapa at construction,
/// while the turn counters and player indices come from the arguments.
/// </summary>
[Serializable]
public class SavedGame
{
    public string saveGameName;
    public Jugador[] jugadores;
    public SerializableMapSettings mapSettings;
    //info Dinámica
    public int Turno;
    public int AccionesTurnoActual;
    public int JugadorActual;
    public int MiJugador;
    public Dictionary<Vector3Int, Vector3Int> InfoHexes;
    public List<Vector3Int> Bolsas;
    public DateTime SaveTime;
    public string Escenario;

    public SavedGame(string saveGameName, string escenario, Mapa mapa, Jugador[] jugadores, int turno, int accionesTurnoActual, int jugadorActual, int miJugador)
    {
        this.saveGameName = saveGameName;
        this.jugadores = jugadores;
        this.mapSettings = new SerializableMapSettings(mapa.GetMapSettingsForSave());
        this.InfoHexes = mapa.GetMapInfoHexesForSave();
        this.Bolsas = mapa.GetBolsasForSave();
        this.Turno = turno;
        this.AccionesTurnoActual = accionesTurnoActual;
        this.JugadorActual = jugadorActual;
        this.MiJugador = miJugador;
        this.SaveTime = DateTime.Now;
        this.Escenario = escenario;
    }

    /// <summary>
    /// Static, so the formatter does not write it; it holds the last save written, or null after
    /// ClearCurrentGame.
    /// </summary>
    public static SavedGame current;
}
