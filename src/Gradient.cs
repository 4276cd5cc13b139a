/*
 * Slices the graphic's triangles along vertical lines, one at each alpha key of the gradient. Key
 * times are mapped linearly onto the world-x range left..right. After slicing, every vertex alpha
 * is scaled by the gradient value at its x. Because each key boundary now falls on vertices,
 * interpolating across the new triangles follows the gradient's breakpoints. SelectItem and
 * TextItem rewrite the keys and toggle isEnabled each frame.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

[UnityEngine.AddComponentMenu("UI/Effects/Gradient")]
/// <summary>
/// 縞状に透明度を変化させる
/// </summary>
public class Gradient : BaseMeshEffect
{
	public UnityEngine.Gradient gradient;

	/// <summary>
	/// エフェクトを有効にする／しない
	/// </summary>
	public bool isEnabled = false;

	public bool rebuild = false;

	/// <summary>
	/// 左側
	/// </summary>
	public float left = -112.0f;
	/// <summary>
	/// 右側
	/// </summary>
	public float right = 912.0f;

	/// <summary>
	/// A slice of a triangle has three or four vertices, and index is the vertex's position within
	/// that slice. For the fourth vertex (index 3), the first and third are re-emitted before it,
	/// so a slice p0..p3 becomes triangles (p0,p1,p2) and (p0,p2,p3). keyIndices is kept parallel
	/// to vertices.
	/// </summary>
	private void AddVertex (List<UIVertex> vertices, UIVertex v, List<int> keyIndices, int key, int index)
	{
		if (index >= 3) {
			vertices.Add (vertices [vertices.Count - index]);
			vertices.Add (vertices [vertices.Count - 2]);
			keyIndices.Add (keyIndices [keyIndices.Count - index]);
			keyIndices.Add (keyIndices [keyIndices.Count - 2]);
		}

		vertices.Add (v);
		keyIndices.Add (key);
	}

	private float cut (float v1, float v2, float k)
	{
		return v1 + (v2 - v1) * k;
	}

	private byte cut_color_component (byte c1, byte c2, float k)
	{
		// Works in 0..1 and truncates back to a byte, so for example halfway between 0 and 255
		// gives 127.
		return (byte)(cut (c1 / 255.0f, c2 / 255.0f, k) * 255.0f);
	}

	private Color32 cut (Color32 c1, Color32 c2, float k)
	{
		return new Color32 (
			cut_color_component (c1.r, c2.r, k),
			cut_color_component (c1.g, c2.g, k),
			cut_color_component (c1.b, c2.b, k),
			cut_color_component (c1.a, c2.a, k)
		);
	}

	private Vector3 cut (Vector3 v1, Vector3 v2, float k)
	{
		return new Vector3 (cut (v1.x, v2.x, k), cut (v1.y, v2.y, k), cut (v1.z, v2.z, k));
	}

	private float sign (float v)
	{
		if (v < 0) {
			return -1;
		} else if (v > 0) {
			return 1;
		} else {
			return 0;
		}
	}

	public override void ModifyMesh (VertexHelper helper)
	{
		// Nothing is changed for an empty mesh or a gradient with no alpha keys. The gradient
		// field must be assigned.
		if (!IsActive () || !isEnabled || helper.currentVertCount == 0 || gradient.alphaKeys.Length == 0) {
			return;
		}

		List<UIVertex> src = new List<UIVertex> ();
		List<UIVertex> dest = null;
		helper.GetUIVertexStream (src);

		List<int> srcKeyIndices = new List<int> ();
		List<int> destKeyIndices = null;
		for (int i = 0; i < src.Count; i++) {
			srcKeyIndices.Add (-1);
		}

		UIVertex bv1 = new UIVertex ();
		UIVertex bv2 = new UIVertex ();

		// 透明度が変化する境目で分割する。
		float multiply = 1.0f / (right - left);
		// multiply converts a width back to 0..1. With the defaults, left -112 and right 912 span
		// 1024 units. Key time t maps to local x = t * 1024 - 112 - transform x; for example, 0.5
		// maps to 400 minus transform x.
		for (int key = 0; key < gradient.alphaKeys.Length; key++) {
			dest = new List<UIVertex> ();
			destKeyIndices = new List<int> ();

			// 経過位置
			float kt = gradient.alphaKeys [key].time / multiply + left - transform.position.x;
			for (int i = 0; i < src.Count; i += 3) {
				int bi1 = -1;
				int bi2 = -1;

				// k 位置で線分がある
				for (int j = 0; j < 3; j++) {
					UIVertex u1 = src [i + j];
					UIVertex u2 = src [i + (j + 1) % 3];
					float s1 = sign (u1.position.x - kt);
					float s2 = sign (u2.position.x - kt);
					// An edge is cut only when its endpoints lie strictly on opposite sides of the
					// line. A vertex exactly on the line causes no cut, and a crossing triangle
					// has two cut edges.
					if (s1 != s2 && s1 != 0 && s2 != 0) {
						// k is the fraction along the edge; for example, endpoints at x 0 and 10
						// with the line at 4 give k 0.4.
						float k = (kt - u1.position.x) / (u2.position.x - u1.position.x);
						UIVertex v = new UIVertex ();
						v.position = cut (u1.position, u2.position, k);
						v.color = cut (u1.color, u2.color, k);
						v.normal = cut (u1.normal, u2.normal, k);
						v.tangent = cut (u1.tangent, u2.tangent, k);
						v.uv0 = cut (u1.uv0, u2.uv0, k);
						v.uv1 = cut (u1.uv1, u2.uv1, k);

						if (bi1 < 0) {
							bi1 = j;
							bv1 = v;
						} else if (bi2 < 0) {
							bi2 = j;
							bv2 = v;
						}
					}
				}

				// Triangles the line does not cross are copied unchanged, keeping their key tags.
				if (bi1 < 0) {
					// K 位置の線が見つからない場合は分割不要
					for (int j = 0; j < 3; j++) {
						AddVertex (dest, src [i + j], destKeyIndices, srcKeyIndices [i + j], j);
					}
				} else {
					// 左側
					int leftIndex = 0;
					// The edges are walked in order, emitting each vertex on this side followed by
					// the cut point of that edge. This keeps the winding order. Cut vertices are
					// tagged with the current key.
					for (int j = 0; j < 3; j++) {
						UIVertex u = src [i + j];
						if (u.position.x <= kt) {
							AddVertex (dest, src [i + j], destKeyIndices, srcKeyIndices [i + j], leftIndex);
							leftIndex++;
						}
						if (j == bi1) {
							AddVertex (dest, bv1, destKeyIndices, key, leftIndex);
							leftIndex++;
						} else if (j == bi2) {
							AddVertex (dest, bv2, destKeyIndices, key, leftIndex);
							leftIndex++;
						}
					}

					// 右側
					leftIndex = 0;
					for (int j = 0; j < 3; j++) {
						UIVertex u = src [i + j];
						if (u.position.x >= kt) {
							AddVertex (dest, src [i + j], destKeyIndices, srcKeyIndices [i + j], leftIndex);
							leftIndex++;
						}
						if (j == bi1) {
							AddVertex (dest, bv1, destKeyIndices, key, leftIndex);
							leftIndex++;
						} else if (j == bi2) {
							AddVertex (dest, bv2, destKeyIndices, key, leftIndex);
							leftIndex++;
						}
					}
				}
			}

			// Each key pass refines the previous pass's output, so later lines can also split
			// pieces made by earlier ones.
			src = dest;
			srcKeyIndices = destKeyIndices;
		}

		for (int i = 0; i < src.Count; i++) {
			var u = src [i];
			float alpha;
			// Vertices created on a key line take that key's alpha exactly. The rest evaluate the
			// gradient at their x, mapped back to 0..1. Both results are multiplied by the
			// vertex's existing alpha.
			if (srcKeyIndices [i] >= 0) {
				alpha = gradient.alphaKeys [srcKeyIndices [i]].alpha * (u.color.a / 255.0f);
			} else {
				alpha = gradient.Evaluate ((u.position.x + transform.position.x - left) * multiply).a * (u.color.a / 255.0f);
			}
			u.color.a = (byte)(alpha * 255);
			src [i] = u;
		}

		helper.Clear ();
		helper.AddUIVertexTriangleStream (src);
	}
}
