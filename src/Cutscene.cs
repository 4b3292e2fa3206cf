/*
 * Serializable holder for the name of one scene in a cutscene.
 */
using System;
// @details Contains name of difference scene in current cutscene
[System.Serializable]
public class Cutscene {
    public string SceneName;
}
