// The battle scene "GameOnLevel" and its prefabs.
using UnityEngine;
using static Build;

public static class Battle
{
	public static void Prefabs() { }
	public static void Scene() { }
}
