/*
 * Holds everything loaded for one level: the ground grid, decorations, portals, pools, the hero,
 * the starting camera and the objectives. Pools are looked up by id. The level's identity comes
 * from its chapter and number, both as a hash and as display text. Objectives start as null, so
 * readers must check them before use, as LogObjectives does.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Level.
/// </summary>

// @details Contains all game objects which have been loaded from LevelLoaderUtils.LoadMap method.
public class Level {
	public int Number;
	public int Chapter;
	public int Width;
	public int Height;
	public int TMXVersionNumber;
	public int NbInventorySlots;
	/// <summary>
	/// The first index runs over Width and the second over Height, and each cell stays null until
	/// the loader fills it.
	/// </summary>
	public Ground[,] Grounds;
	public List<BaseItem> Decos;
	public List<Portal> Portals;
	public List<Pool> Pools { get; private set; }
	public Character Hero;
	public Vector3 CameraInitialPos;
	public float CameraInitialZoomLevel;

	public List<Objective> Objectives;

    #region CONSTRUCTORS

	public Level(int chapter, int number, int width, int height, int nbInventorySlots) {
		Number = number;
		Chapter = chapter;
		Width = width;
		Height = height;
		NbInventorySlots = nbInventorySlots;

		Grounds = new Ground[Width, Height];
		Decos = new List<BaseItem>();
		Portals = new List<Portal>();
		Pools = new List<Pool>();

		Objectives = null;
	}

    #endregion CONSTRUCTORS

    #region METHODS

	public Pool GetPool(int poolId) {
		// Returns null when no pool has the id and throws if two pools share one, so pool ids must
		// be unique.
		return Pools.SingleOrDefault(p => p.Id == poolId);
	}

	///////////////////////////////////////////////////
	// comment trouver un identifiant unique pour chaque niveau :

	// chapter * 1000 + number
	public override int GetHashCode() {
		// Stays unique per level only while Number is below 1000; for example, chapter 2, level 15
		// gives 2015.
		return Chapter * 1000 + Number;
	}

	///////////////////////////////////////////////////
	/// <summary>
	/// comment afficher id niveau :
	/// </summary>
	/// <returns>The level identifier.</returns>
	public override string ToString() {
		// Chapter 2, level 15 displays as 2-15.
		return string.Format("{0}-{1}", Chapter, Number);
	}

	///////////////////////////////////////////////////
	/// <summary>
	/// debug : check all objective
	/// </summary>
	public void LogObjectives()
	{
		// Null objectives are skipped but keep their index, so the logged numbers match list
		// positions.
		if (Objectives != null)
		{
			string toLog = string.Empty;
			int nbObjectives = Objectives.Count;
			for (int i = 0; i < nbObjectives; i++)
			{
				Objective o = Objectives[i];
				if (o != null)
				{
					toLog += "<b>Objective " + i + ": ";
					toLog += o.Type.ToString() + "</b> ";
					for (int j = 0; j < o.PoolObjects.Count; j++)
					{
						PoolObject p = o.PoolObjects[j];
						// Every pool object must have an Entity with a Prefab here, or reading its
						// name fails.
						toLog += "\"" + p.Entity.Prefab.name + "\"";
						if (j < o.PoolObjects.Count - 1) toLog += " + ";
					}
					if (i < nbObjectives - 1) toLog += " / ";
				}
			}
			if (!string.IsNullOrEmpty(toLog)) DebugHelper.Log(toLog, false, null);
		}
	}
	#endregion METHODS
}
