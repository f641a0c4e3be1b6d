/*
 * Holds one shape definition read from JSON: its id, name and interactions, the names of its
 * functions and mesh, and its T, C and S levels with their maxima. ShapeValues keys its chooser on
 * T, C and S and looks up the mesh by the mesh string.
 */
using UnityEngine;

[System.Serializable]
public class ShapeConfig
{
    public string id;
    public string name;
    public Interaction[] interactions;
    public bool seen;
    public string type;
    public string createFunction;
    public string listFunction;
    public string populateLogTextFunction;
    public string addShapeToLabFunction;
    public string classFunction;
    public string mesh;
    public int T;
    public int C;
    public int S;
    public int sMax;
    public int cMax;
    public int tMax;
}
