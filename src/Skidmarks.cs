using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skid marks of every wheel: a ring of maxMarks sections, each joined to the one before it
/// (its lastIndex) by a quad of markWidth, drawn as one mesh rebuilt after marks were added.
/// The oldest sections are overwritten first.
/// </summary>
[System.Serializable]
public class Skidmarks : MonoBehaviour
{
	public int maxMarks = 1024;
	public float markWidth = 0.3f;
	public float groundOffset = 0.02f;
	public float minDistance = 0.1f;
	private markSection[] marks;
	private int numMarks;
	private bool updated;
	private Mesh mesh;

	public virtual void Awake()
	{
		marks = new markSection[maxMarks];
		for (int i = 0; i < maxMarks; i++) marks[i] = new markSection();
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
	}

	/// <summary>
	/// Adds a section at pos (lifted along normal) joined to lastIndex (-1 starts a new strip) and
	/// returns its index for the next call; a section closer than minDistance to the last one is
	/// not added and lastIndex comes back; no intensity gives -1.
	/// </summary>
	public virtual int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		if (intensity <= 0) return -1;
		if (lastIndex <= numMarks - maxMarks) lastIndex = -1;
		pos += normal * groundOffset;
		markSection last = lastIndex < 0 ? null : marks[lastIndex % maxMarks];
		if (last != null && (pos - last.pos).magnitude < minDistance) return lastIndex;
		markSection curr = marks[numMarks % maxMarks];
		curr.pos = pos;
		curr.normal = normal;
		curr.intensity = Mathf.Clamp01(intensity);
		curr.lastIndex = lastIndex;
		if (last != null)
		{
			Vector3 side = Vector3.Cross(pos - last.pos, normal).normalized * markWidth * 0.5f;
			curr.posl = pos + side;
			curr.posr = pos - side;
			if (last.lastIndex < 0)
			{
				last.posl = last.pos + side;
				last.posr = last.pos - side;
			}
		}
		updated = true;
		return numMarks++;
	}

	public virtual void LateUpdate()
	{
		if (!updated) return;
		updated = false;
		List<Vector3> vertices = new List<Vector3>();
		List<Color> colors = new List<Color>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (markSection curr in marks)
		{
			// Sections whose predecessor was overwritten draw nothing.
			if (curr.lastIndex < 0 || curr.lastIndex < numMarks - maxMarks) continue;
			markSection last = marks[curr.lastIndex % maxMarks];
			int n = vertices.Count;
			vertices.Add(last.posl);
			vertices.Add(last.posr);
			vertices.Add(curr.posl);
			vertices.Add(curr.posr);
			colors.Add(new Color(0, 0, 0, last.intensity));
			colors.Add(new Color(0, 0, 0, last.intensity));
			colors.Add(new Color(0, 0, 0, curr.intensity));
			colors.Add(new Color(0, 0, 0, curr.intensity));
			uvs.Add(new Vector2(0, 0));
			uvs.Add(new Vector2(1, 0));
			uvs.Add(new Vector2(0, 1));
			uvs.Add(new Vector2(1, 1));
			triangles.AddRange(new int[] { n, n + 2, n + 1, n + 2, n + 3, n + 1 });
		}
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.colors = colors.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
	}
}
