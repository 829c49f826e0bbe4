/// <summary>
/// Serializable holder for minimum and maximum limits on the x and z axes.
/// </summary>
[System.Serializable]
public class Boundary
{
	public float xMin, xMax, zMin, zMax;
}
