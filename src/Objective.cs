/*
 * An objective of some type over a list of pool objects. The parameterless constructor creates an
 * empty list, and the other stores the list it is given, which may be null.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Objective.
/// </summary>
public class Objective {
	#region PROPERTIES

	#region CONSTRUCTOR
	public Objective() {
		PoolObjects = new List<PoolObject>();
	}

	public Objective(ObjectiveTypeEnum type, List<PoolObject> poolObjects) {
		Type = type;
		PoolObjects = poolObjects;
	}
	#endregion CONSTRUCTOR

	#region DISPLAY
	public override string ToString()
	{
		string returnValue = Type.ToString();
		if (PoolObjects != null)
		{
			returnValue += " ";
			foreach (PoolObject poolObject in PoolObjects)
			{
				// Every name is followed by a comma, including the last one.
				returnValue += poolObject.Entity.Prefab.name + ",";
			}
		}
		return returnValue;
	}
	#endregion DISPLAY

	#endregion PROPERTIES

	public ObjectiveTypeEnum Type;
	public List<PoolObject> PoolObjects;
}
