/*
 * Builds a map when the component starts and then draws it onto child tilemaps. Start times
 * Genera, logs the elapsed seconds, tile count and seed, assigns the tilemapMar, tilemapTierra and
 * tilemapRio fields from the grid's children by name, and only then calls Dibuja. Genera builds a
 * list of landform settings for each of six biomes, wraps them in a SettingsMap, and creates and
 * generates the map in the shared mapa field.
 */
using System;
using System.Collections.Generic;
using Hexamap;
using UnityEngine;
using UnityEngine.Tilemaps;

public partial class MapaTest : MonoBehaviour {

    void Start() {
        // Wall-clock time is taken before Genera, so the logged figure covers construction and
        // generation together.
        DateTime ahora = DateTime.Now;

        // Genera el mapa
        Genera();

        // Muestra trazas y tiempo de generación
        double tiempo = (DateTime.Now - ahora).TotalSeconds;
        Debug.Log("Mapa generado en " + tiempo.ToString("0.000") + " segundos. Tiles: " + mapa.Tiles.Count + ". Seed: " + mapa.Seed);

        // Busca los mapas de tiles
        Component[] tilemaps = grid.GetComponentsInChildren(typeof(Tilemap));
        
        // Children whose names match none of the three strings are ignored. If two children share
        // a name, the last one found wins. A name that never appears leaves its field as it was.
        foreach (Tilemap tilemap in tilemaps) {
            if (tilemap.name.Equals("TilemapMar")) tilemapMar = tilemap; else if (tilemap.name.Equals("TilemapTierra")) tilemapTierra = tilemap; else if (tilemap.name.Equals("TilemapRio")) tilemapRio = tilemap;
            
        }

        // Dibuja el mapa en el tilemap
        Dibuja();
    }

    /// <summary>
    /// Each call builds a new map and replaces the one in mapa, so earlier map data is not kept.
    /// </summary>
    public void Genera() {
        // Genera settings del mapa
        List<SettingsBiome> biomas = new List<SettingsBiome>();
        // The variable is reassigned to a new list before each biome, so no two biomes are given
        // the same list object.
        List<SettingsLandform> terraformas = new List<SettingsLandform>();

        // Humedo
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformForest"), 15, 0, 5));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformMountains"), 15, 0, 10));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformLake"), 5, 0, 15));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformRiverCoasts"), 0, 2, 1));

        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformFarm"), 0, 8, 20));

        // Guid.NewGuid gives the biome a different id on every run, even when all other settings
        // are the same.
        biomas.Add(new SettingsBiome(Guid.NewGuid().ToString(), "HUMEDO", 600, terraformas));

        // Frio
        terraformas = new List<SettingsLandform>();

        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformForest"), 15, 0, 5));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformMountains"), 15, 0, 10));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformOasis"), 0, 2, 15));

        biomas.Add(new SettingsBiome(Guid.NewGuid().ToString(), "FRIO", 300, terraformas));

        // Tropical
        terraformas = new List<SettingsLandform>();

        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformForest"), 15, 0, 5));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformMountains"), 15, 0, 10));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformLake"), 20, 0, 15));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformRiverCoasts"), 0, 1, 1));
        
        biomas.Add(new SettingsBiome(Guid.NewGuid().ToString(), "TROPICAL", 150, terraformas));

        // Desierto
        terraformas = new List<SettingsLandform>();

        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformForest"), 15, 0, 5));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformOasis"), 0, 2, 10));

        biomas.Add(new SettingsBiome(Guid.NewGuid().ToString(), "DESIERTO", 150, terraformas));

        // Arido
        terraformas = new List<SettingsLandform>();

        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformForest"), 15, 0, 5));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformMountains"), 15, 0, 10));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformOasis"), 0, 4, 10));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformSalt"), 0, 3, 15));

        biomas.Add(new SettingsBiome(Guid.NewGuid().ToString(), "ARIDO", 300, terraformas));

        // Volcanico
        terraformas = new List<SettingsLandform>();
        
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformForest"), 15, 0, 5));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformMountains"), 15, 0, 10));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformLava"), 0, 2, 2));
        terraformas.Add(new SettingsLandform(Type.GetType("Hexamap.LandformPlain")));

        biomas.Add(new SettingsBiome(Guid.NewGuid().ToString(), "VOLCANICO", 150, terraformas));

        SettingsMap settingsMap = new SettingsMap(0, Type.GetType("Hexamap.MapCuadradoCosta"), 1, biomas);

        // The shape type is created through reflection, so it needs a public constructor that
        // takes a SettingsMap. The result must also be a Map, or the cast throws
        // InvalidCastException. A null Shape makes CreateInstance throw.
        mapa = (Map)Activator.CreateInstance(settingsMap.Shape, new object[] {settingsMap});
        // Generate runs before Start logs mapa.Tiles.Count and mapa.Seed, so those values describe
        // the finished map.
        mapa.Generate();
    }
}
