/*
 * Builds a 2D light polygon mesh around this object's position from the corners of box colliders
 * it overlaps. Each Update takes four corners of each tracked box in its local XY plane and
 * raycasts from the light to each one. For each corner that is not blocked, it also casts a second
 * ray just past the corner to find where the light lands beyond it. The collected points are
 * sorted by angle and passed to UpdateVertices, which rebuilds the mesh as a triangle fan centred
 * on the light. Trigger enter and exit keep the set of boxes current, and OnDrawGizmos repeats the
 * tracing with debug lines.
 */
using UnityEngine;
using System.Collections.Generic;


public class AwesomeLight : MonoBehaviour{
	public bool				debugDraw = false;
	public bool				debugDrawInnerLinesOnly = false;


	/// <summary>
	/// Acts as a set of tracked boxes, and only the keys are read. Start seeds it with this
	/// object's own collider, and trigger events add or remove the others.
	/// </summary>
	Dictionary<BoxCollider,int>	m_boxColliders;
	/// <summary>
	/// This is the per-object instance returned by MeshFilter.mesh, so rewriting it each frame
	/// leaves the shared mesh asset untouched.
	/// </summary>
	Mesh m_mesh;
	/// <summary>
	/// FixedUpdate makes the light follow this object, and OnTriggerEnter ignores it and its direct
	/// children as occluders.
	/// </summary>
	public GameObject m_owner;


	void Start(){
		m_boxColliders = new Dictionary<BoxCollider, int>();
		m_boxColliders.Add(GetComponent<Collider>() as BoxCollider,0);

		m_mesh = (GetComponent( typeof(MeshFilter) ) as MeshFilter).mesh;
	}



	void Update(){
		List<Vector3> vertices = new List<Vector3>();

		Gizmos.color = Color.yellow;
		Vector3 ownerPos = transform.position;

		if(m_boxColliders != null){
			foreach(KeyValuePair<BoxCollider,int> kvp in m_boxColliders){
				BoxCollider boxCollider = kvp.Key;

				// The two sign arrays pair up into the four corners (+,+), (-,+), (+,-), (-,-) of
				// the box face in local XY. Local z stays at the box centre.
				int[] signs1 = new int[4] {1,-1,1,-1};
				int[] signs2 = new int[4] {1,1,-1,-1};

				for(int i = 0; i < 4; i++){
					Vector3 localPosOffset = boxCollider.center+new Vector3(
									boxCollider.size.x*signs1[i]*0.5f,
									boxCollider.size.y*signs2[i]*0.5f,
									0);

					// Pulls each corner 0.001 local units inward on both axes, so the target point
					// lies just inside the box.
					Vector3 posOffset = localPosOffset-new Vector3((float)signs1[i]	,
													(float)signs2[i]	,	
													0)*0.001f;
					Vector3 pos = boxCollider.transform.TransformPoint(posOffset);
					RaycastHit hit;
					Vector3 vectaco =pos-ownerPos;
					float distance = vectaco.magnitude;
					// The test stops at 95% of the distance, so only colliders clearly between the
					// light and the corner block it. For example, a corner 10 units away is tested
					// over 9.5 units.
					if (!Physics.Raycast(ownerPos, vectaco,out hit,distance*.95f)){
						vertices.Add(pos - ownerPos);


						// This point sits 0.005 local units outside the corner, so its ray grazes
						// past the box edge. The first hit it reports is where the light falls
						// beyond that edge.
						Vector3 posOffset2 = boxCollider.center+new Vector3(
									boxCollider.size.x*signs1[i]*0.5f,
									boxCollider.size.y*signs2[i]*0.5f,
									0)+new Vector3((float)signs1[i],
													(float)signs2[i],	
													0)*0.005f;

						Vector3 pos2 = boxCollider.transform.TransformPoint(posOffset2);
						RaycastHit hit2;
						Vector3 vectaco2 =pos2-ownerPos;
						if (Physics.Raycast(ownerPos, vectaco2, out hit2, float.PositiveInfinity)){
							Vector3 secondPos = hit2.point;
							vertices.Add(secondPos-ownerPos);
						}
					}
				}
			}  

			// Descending angle order makes neighbouring entries the adjacent rim points of the fan
			// built in UpdateVertices.
			vertices.Sort(CompareVerticesAngle);

			if(m_mesh != null){
				UpdateVertices(vertices);
			}
		}

	}

	void FixedUpdate(){
		if(m_owner){
			transform.position = m_owner.transform.position;
		}
	}


	void OnTriggerEnter(Collider col){
		// A box is added at most once. Colliders that are not boxes are skipped.
		if(col.gameObject != m_owner && col.transform.parent != m_owner.transform){
			BoxCollider boxCollider = (col as BoxCollider);
			if(boxCollider != null && (!m_boxColliders.ContainsKey(boxCollider))){
				m_boxColliders.Add(boxCollider,0);
			}		
		}
	}

	void OnTriggerExit(Collider col){
		BoxCollider boxCollider = (col as BoxCollider);
		if(boxCollider != null){
			// Dictionary.Remove returns false for a collider that was never added, so exits of
			// ignored colliders change nothing.
			m_boxColliders.Remove(boxCollider);
		}		
	}

	/// <summary>
	/// Orders points by their Atan2 angle around the light in XY, from π down to −π. Equal angles
	/// return 0, so List.Sort may place those points either way.
	/// </summary>
	int CompareVerticesAngle(Vector3 a, Vector3 b){
		float angleA = Mathf.Atan2(a.y, a.x);
		float angleB = Mathf.Atan2(b.y, b.x);

		if(angleA < angleB)
			return 1;
		
		if(angleA > angleB)
			return -1;

		return 0;
	}

	void UpdateVertices(List<Vector3> vertices) {
		if(vertices.Count == 0){
			m_mesh.Clear();
			return;
		}
		// Index 0 is the fan centre and indices 1..n are the sorted rim points.
		Vector3[] newVertices = new Vector3[vertices.Count+1];
		//Define the origin of the circle (local, model space, considering the light owner as origin,
		//the same point o which the anlgles are calcualted previous to call this method
		newVertices[0] = Vector3.zero;

		//Apply inverse scaling of the transform in order to scale it as intended and compensate for the rotation 
		//parenting it has, so the light then looks as supposed to look in the sceen when rendered
		Vector3 invTransformScale = new Vector3(1f/transform.localScale.x,1f/transform.localScale.y,0f);

		// Divides by localScale so that the object's scale brings each point back to its offset
		// from the light. Z is multiplied by 0, which flattens the mesh.
		for(int i = 1; i < newVertices.Length;i++){
			newVertices[i] = vertices[i-1];
			newVertices[i].Scale(invTransformScale);
		}


		int[] finalIndices = new int[3*(vertices.Count)];

		int index = 1;
		// One triangle is built per rim point. With 3 points the array is [0,1,2, 0,2,3] here, and
		// the closing triangle below adds 0,3,1.
		for(int i = 0;i < finalIndices.Length-3;i+=3){
			finalIndices[i  ] = 0;
			finalIndices[i+1] = index;
			finalIndices[i+2] = index+1;

			index++;
		}

		// The last triangle wraps from the final rim point back to point 1 to close the fan. With
		// a single point it comes out as 0,1,1.
		int lastPos = finalIndices.Length-3;
		finalIndices[lastPos  ] = 0;
		finalIndices[lastPos+1] = index;
		finalIndices[lastPos+2] = 1;

		Vector2[] newUV = new Vector2[newVertices.Length];
		// Multiplying by half the scale cancels the earlier division, so UV = offset × 0.5 + 0.5.
		// The light sits at (0.5, 0.5) and offsets of ±1 unit reach the texture edges.
		Vector2 halfScale = new Vector2(transform.localScale.x*0.5f,transform.localScale.y*0.5f);
		for(int i = 0; i < newVertices.Length;i++){
			newUV[i] = new Vector2(newVertices[i].x,newVertices[i].y);
			newUV[i].Scale(halfScale);
			newUV[i]+=Vector2.one*0.5f;
		}

		Color32[] newColors = new Color32[newVertices.Length];
		for(int i = 0; i < newVertices.Length; i++) {
			newColors[i] = new Color32(255, 255, 255, 255);
		}

		// Clearing first drops the old triangles, which could otherwise index past a shorter new
		// vertex array.
		m_mesh.Clear();
		m_mesh.vertices = newVertices;
		m_mesh.uv = newUV;
		m_mesh.colors32 = newColors;        
		m_mesh.triangles = finalIndices;

	}

	/// <summary>
	/// Repeats Update's tracing in yellow rays and caps the far ray at 20 units. It then outlines
	/// the sorted polygon in blue and rebuilds the mesh so the scene view shows it.
	/// </summary>
	void OnDrawGizmos(){

		if(debugDraw){
			//we record the vetices required to construct the mesh, so that we can cahce them for the update
			List<Vector3> vertices = new List<Vector3>();
			Gizmos.color = Color.yellow;
			Vector3 ownerPos = transform.position;

			if(m_boxColliders != null){
				foreach(KeyValuePair<BoxCollider,int> kvp in m_boxColliders){
					BoxCollider boxCollider = kvp.Key;

					int[] signs1 = new int[4] {1,-1,1,-1};
					int[] signs2 = new int[4] {1,1,-1,-1};

					for(int i = 0; i < 4; i++){
						Vector3 localPosOffset = boxCollider.center+new Vector3(
										boxCollider.size.x*signs1[i]*0.5f,
										boxCollider.size.y*signs2[i]*0.5f,
										0);

						Vector3 posOffset = localPosOffset-new Vector3((float)signs1[i]	,
														(float)signs2[i]	,	
														0)*0.001f;
						Vector3 pos = boxCollider.transform.TransformPoint(posOffset);
						RaycastHit hit;
						Vector3 vectaco =pos-ownerPos;
						float distance = vectaco.magnitude;
						if (!Physics.Raycast(ownerPos, vectaco,out hit,distance*.95f)){
							vertices.Add(pos - ownerPos);
							
							Gizmos.DrawLine(ownerPos, pos);

							Vector3 posOffset2 = boxCollider.center+new Vector3(
										boxCollider.size.x*signs1[i]*0.5f,
										boxCollider.size.y*signs2[i]*0.5f,
										0)+new Vector3((float)signs1[i],
														(float)signs2[i],	
														0)*0.005f;

							Vector3 pos2 = boxCollider.transform.TransformPoint(posOffset2);
							RaycastHit hit2;
							Vector3 vectaco2 =pos2-ownerPos;
							if (Physics.Raycast(ownerPos, vectaco2, out hit2, 20f)){
								Vector3 secondPos = hit2.point;
								vertices.Add(secondPos-ownerPos);
								Gizmos.DrawLine(ownerPos, secondPos);

							}

						}
					}
				}  

				vertices.Sort(CompareVerticesAngle);

				//debug draw of the lines

				Gizmos.color = Color.blue;
				// Joins consecutive rim points, and the line after the loop closes the outline
				// back to the first point.
				for(int i = 0; i < vertices.Count-1; i++){
					Gizmos.DrawLine(vertices[i]+ownerPos,vertices[i+1]+ownerPos);
				}
				Gizmos.DrawLine(vertices[vertices.Count-1]+ownerPos,vertices[0]+ownerPos);

				if(m_mesh != null){
					UpdateVertices(vertices);
				}
			}

		}

	}


}
