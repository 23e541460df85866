/*
 * Builds a physical rope between two rigid bodies and draws it as a flat textured ribbon. Start
 * finds the bodies that own the two connect transforms and adds a row of small rigid bodies
 * between them, linked by spring joints. It then builds the ribbon mesh and spreads the new bodies
 * along the straight line between the connect points. Each frame, Update samples the chain through
 * getRopePos, rebuilds the ribbon vertices in world space and draws the mesh without any renderer
 * component.
 */
using UnityEngine;
using System.Collections.Generic;

public class RopeScript : MonoBehaviour
{
	public Transform mRopeConnect1, mRopeConnect2;
	Rigidbody mBody1, mBody2;
	const float RopeThickness = 0.085f;
	const float DesiredRopeSegmentLenght = 0.15f;
	const float SpringForce = 350.0f;
	public Material mRopeMaterial;
	/// <summary>
	/// Ordered chain from the first end body, through the created segments, to the second end body,
	/// so its count always equals mVisSegments.
	/// </summary>
	List<Rigidbody> mRopeBodies;
	public float mLength;
	public float mSegmentMass;
	public float mSegmentDrag;
	public float mSegmentAngularDrag;
	public float mRopeSpringForce;
	public bool mHasCollision = false;
	Mesh mRopeMesh;
	Vector3[] mRopeVertices;
	int mVisSegments;
	// Use this for initialization
	void Start ()
	{
		// Zero in the inspector means the built-in SpringForce of 350 is used.
		if (mRopeSpringForce == 0) {
			mRopeSpringForce = SpringForce;
		}
		// Picks the number of ribbon quads, which is also the number of chain bodies. For mLength
		// 3 it is CeilToInt(4 + 2.25) = 7, giving 5 created segments spaced up to 3 / 5 = 0.6
		// apart.
		if (mLength < 0.35) {
			mVisSegments = 4;
		} else if (mLength < 1.0f) {
			mVisSegments = 5;
		} else if (mLength < 2.0f) {
			mVisSegments = 6;
		} else {
			mVisSegments = Mathf.CeilToInt (4 + mLength * 0.75f);
		}
		float neighbourDistance = mLength / (mVisSegments - 2);
		// Each connect transform must be the child of an object that has a Rigidbody.
		mBody1 = mRopeConnect1.parent.GetComponent<Rigidbody>(); 
		mBody2 = mRopeConnect2.parent.GetComponent<Rigidbody>(); 
		mRopeBodies = new List<Rigidbody> ();
		mRopeBodies.Add (mBody1);
		Vector3 pos0 = mBody1.position;
		Vector3 pos1 = mBody2.position;
		
		// Shifts each end body so its connect point sits on this object's position. Every body
		// then shares one point while joint anchors are computed, and the real positions are
		// restored after the mesh is built.
		mBody1.transform.position -= mRopeConnect1.position - transform.position;
		mBody2.transform.position -= mRopeConnect2.position - transform.position;
		
		for (int i = 0; i < mVisSegments - 2; i++) {
			GameObject segment = new GameObject ();
			segment.name = "RopeSeg" + i;
			segment.AddComponent<Rigidbody> ();
			if (mHasCollision) {
				SphereCollider collider = segment.AddComponent<SphereCollider> ();
				collider.radius = RopeThickness * 0.5f;
			}
			segment.transform.position = transform.position;
			segment.rigidbody.mass = mSegmentMass;
			segment.rigidbody.angularDrag = mSegmentAngularDrag;
			segment.rigidbody.drag = mSegmentDrag;
			mRopeBodies.Add (segment.rigidbody);
		}
		mRopeBodies.Add (mBody2);
		
		for (int i = 0; i < mRopeBodies.Count-1; i++) {
			Rigidbody body1 = mRopeBodies [i];
			Rigidbody body2 = mRopeBodies [i + 1];
			SpringJoint joint = body1.gameObject.AddComponent<SpringJoint> ();
			joint.spring = mRopeSpringForce; 
			// Anchor is this object's position in body1's space. For an end body that is its
			// connect point; for a segment, created at that position, it is the local origin.
			joint.anchor = body1.transform.worldToLocalMatrix.MultiplyPoint (transform.position);
			// The first and last joints use maxDistance 0, which holds the rope ends at the
			// connect points while inner links may stretch to neighbourDistance.
			if (i == 0 || i == (mRopeBodies.Count - 2)) {
				joint.maxDistance = 0;
			} else {
				joint.maxDistance = neighbourDistance;
			}
			joint.connectedBody = body2;
		}

		CreateMesh ();

		mBody1.transform.position = pos0; 
		mBody2.transform.position = pos1;
		// Places the inner bodies evenly on the line between the connect points. With 7 bodies,
		// body 3 lands halfway.
		for (int i = 1; i < mRopeBodies.Count-1; i++) {
			float param = (float)i / (float)(mRopeBodies.Count - 1);
			mRopeBodies [i].transform.position = mRopeConnect1.position * (1 - param) + mRopeConnect2.position * param;
		}
	}

	void CreateMesh ()
	{
		// The ribbon has mVisSegments quads, each of two triangles, over mVisSegments + 1 rows of
		// two vertices.
		int[] tri = new int[mVisSegments * 2 * 3];
		mRopeVertices = new Vector3[(mVisSegments + 1) * 2];
		Vector2[] uv = new Vector2[(mVisSegments + 1) * 2];
		uv [0] = new Vector2 (0, 0);
		uv [1] = new Vector2 (1, 0);
		for (int i = 1; i < mVisSegments + 1; i++) {
			int index2 = i * 2;
			// V alternates between 1 and 0 on odd and even rows, so the texture repeats once per
			// quad.
			if ((i & 1) == 1) {
				uv [index2] = new Vector2 (0, 1);
				uv [index2 + 1] = new Vector2 (1, 1);
			} else {
				uv [index2] = new Vector2 (0, 0);
				uv [index2 + 1] = new Vector2 (1, 0);
			}
		}
		for (int i = 0; i < mVisSegments; i++) {
			int baseTriIndex = i * 2 * 3;
			int baseTriIndex2 = i * 2 * 3 + 3;
			int baseVertexIndex = i * 2;
			// Quad i joins rows i and i + 1 with the triangles (2i, 2i+1, 2i+2) and (2i+1, 2i+3,
			// 2i+2).
			tri [baseTriIndex] = baseVertexIndex;
			tri [baseTriIndex + 1] = baseVertexIndex + 1;
			tri [baseTriIndex + 2] = baseVertexIndex + 2;
			tri [baseTriIndex2] = baseVertexIndex + 1;
			tri [baseTriIndex2 + 1] = baseVertexIndex + 3;
			tri [baseTriIndex2 + 2] = baseVertexIndex + 2;
		}

		Color[] colors = new Color[mRopeVertices.Length];
		for (int i = 0; i < colors.Length; i++) {
			colors [i] = Color.white;
		}

		UpdateVertices ();

		Mesh m = new Mesh ();
		m.vertices = mRopeVertices;
		m.uv = uv;
		m.colors = colors;
		m.triangles = tri;
		m.RecalculateNormals ();
		mRopeMesh = m;
	}

	public Vector3 getRopePos (float parameter)
	{
		// Maps 0..1 onto the chain and interpolates between neighbouring bodies. With 7 bodies,
		// 0.55 becomes 3.3, returning body 3 blended 30% toward body 4. At 1.0 the index is 6 and
		// the second index is clamped back to 6.
		float searchParam = Mathf.Clamp01 (parameter);
		searchParam *= mRopeBodies.Count - 1;
		int index0 = (int)searchParam;
		int index1 = index0 + 1;
		if (index0 == mRopeBodies.Count) {
			--index0;
		}
		if (index1 >= mRopeBodies.Count) {
			index1 = index0;
		}
		Vector3 pos0 = mRopeBodies [index0].position;
		Vector3 pos1 = mRopeBodies [index1].position;
		searchParam -= index0;
		return pos0 * (1 - searchParam) + pos1 * searchParam;
	}

	void UpdateVertices()
	{
		Vector3 offset = new Vector3 (0, 0, 0);
		for (int i = 0; i <= mVisSegments; i++) {			
			float param = (float)i / (float)mVisSegments;
			Vector3 pos = getRopePos (param);
			// Samples 0.1 to either side for the tangent. At the ends, clamping makes one sample
			// equal the point itself.
			Vector3 pPrev = getRopePos (param - 0.1f); 
			Vector3 pNext = getRopePos (param + 0.1f); 
			Vector3 dir = pNext - pPrev;
			dir.Normalize ();
			// Rotates the tangent 90 degrees in the XY plane to get the ribbon's width direction.
			dir = new Vector3 (-dir.y, dir.x, 0);
			int index = i * 2;
			mRopeVertices [index] = pos - dir * RopeThickness * 0.5f + offset;
			mRopeVertices [index + 1] = pos + dir * RopeThickness * 0.5f + offset;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		UpdateVertices ();
		mRopeMesh.vertices = mRopeVertices;
		mRopeMesh.RecalculateNormals ();
		mRopeMesh.RecalculateBounds ();
		// The identity matrix is used because the vertices are already in world space.
		Graphics.DrawMesh (mRopeMesh, Matrix4x4.identity, mRopeMaterial, 0);
	}
}
