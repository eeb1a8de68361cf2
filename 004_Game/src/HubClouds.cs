/*
 * Builds the polygon mesh with texture coordinates tied to the world position. It then rings the
 * outline with cloud prefabs, spaced evenly along a jittered copy of the polygon's points. The
 * clouds are rebuilt from scratch on every BuildMesh.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Elsarex.Framework;

public class HubClouds : PolyMesh
{ 
    [SerializeField]
	private Transform cloudPrefab;
    
    private const float TEXTURE_SCALE_X = 3f;
    private const float TEXTURE_SCALE_Y = 2f;

    private const float CLOUD_DISTANCE = 2.0f;

    public override void BuildMesh()
	{
        Vector3 position = transform.position;
        Vector2 offset = new Vector2(position.x / TEXTURE_SCALE_X, position.y / TEXTURE_SCALE_Y);

        // The offset divides the world position by the texture scale, so at position (6, 4)
        // uvPosition becomes (-2, -2); both values are set before base.BuildMesh runs.
        uvPosition = -offset;
        uvScale = new Vector2(TEXTURE_SCALE_X, TEXTURE_SCALE_Y);
        
        base.BuildMesh();

        CreateClouds();
	}

    private void CreateClouds()
    {
        while (transform.childCount > 0) DestroyImmediate(transform.GetChild(0).gameObject);

        // Old clouds are already gone by this point, even when the method returns early.
        if (points == null || cloudPrefab == null) return;

		List<Vector3> ps = new List<Vector3>(points);
		for (int i = 0, l = ps.Count; i < l; i++)
        {
			// Each point moves 20 to 40 percent of the way toward the matching edgePoints entry,
			// so edgePoints needs at least as many entries as points.
			ps[i] = Mathf.Lerp(ps[i], edgePoints[i], 0.3f + UnityEngine.Random.Range(-0.1f, 0.1f));
		}
		
        // перимерт
        float perimert = 0;
	    int k = 0, m = 1, n = ps.Count;
        while (k < n)
        {
			if (m >= n) m = 0;
			perimert += Vector2.Distance(ps[k], ps[m]);
            k++;
            m++;
        }

        if (perimert == 0)
        {
            return;
        }

        // The spacing is the perimeter divided by a whole number of gaps: a perimeter of 9.6 gives
        // 4.8 gaps, rounded to 5, so dist is 1.92.
        float dist = perimert / Mathf.Round(perimert / CLOUD_DISTANCE);

	    if (dist == 0f)
		{
			return;
		}

	    // Starting the carry at half a spacing puts the first cloud dist/2 along the first edge
	    // and each later one dist further on, wrapping back to point 0.
	    float d = dist * 0.5f;

		int i1 = 0, j1 = 1, i2 = ps.Count;
		while (i1 < i2)
        {
			if (j1 >= i2) j1 = 0;

            Vector2 p = ps[i1];
            Vector2 n1 = ps[j1];

            var di = n1 - p;
            var ds = di.magnitude;
            
            if (ds + d >= dist)
			{
                di /= ds;

				// Each cloud on one edge is placed by moving p along di by the remaining spacing.
				while (ds + d >= dist)
				{
                    float right = dist - d;
                    ds -= right;
					
					d = 0;

                    p += di * right;
                    this.CreateCloud(p);
                }
				
                // Whatever length is left on this edge carries over to the next one.
                d += ds;
            }
			else
			{
                d += ds;
            }
            
            i1++;
            j1++;
        }
    }
    
    private void CreateCloud(Vector2 point)
    {
		var cloudPosition = transform.TransformPoint(point.x, point.y, 0.01f);

        var cloud = Instantiate(cloudPrefab) as Transform;
        cloud.position = cloudPosition;

        cloud.SetParent(transform, true);

        cloud.localScale = Vector3.one;
    }
}
