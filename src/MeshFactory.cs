using System;
using System.Collections.Generic;
using UnityEngine;

public static class MeshFactory {
    // creates a circle or arc
    // inner & outer radius from 0 to N
    // sections: more sections = smoother arc
    // startAngle and endAngle in degree
    // stripped: if greater than 0 only every nth section gets faces, creating a striped mesh
    public static Mesh CreateCircleMesh(float innerRadius, float outerRadius, Color innerColor, Color outerColor, int sections = 0, float startAngle = 0, float endAngle = 360, int stripped = 0) {
        if (innerRadius >= outerRadius) throw new ArgumentException("inner radius greater than outer radius");
        // default section count is one per 10 degrees, at least 1; a full circle gets 36 sections,
        // a 5 degree arc gets 1
        if (sections < 1) sections = (int)Mathf.Max(Mathf.Abs(endAngle - startAngle) * 0.1f, 1);
        var vertices = new List<Vector3>();
        var uvs = new List<Vector2>();
        var colors = new List<Color>();
        var faces = new List<int>();
        float startAngleRad = startAngle * Mathf.Deg2Rad;
        float endAngleRad = endAngle * Mathf.Deg2Rad;
        // the arc always runs forward from startAngle by the absolute span, so swapping start and
        // end changes where it begins, not its direction
        float d = Mathf.Abs(endAngleRad - startAngleRad);
        for (int i = 0; i <= sections; i++) {
            float f = (float)i / (float)sections;
            // sin feeds x and cos feeds y, so angle 0 points up and increasing angles go clockwise
            var sin = Mathf.Sin(startAngleRad + f * d);
            var cos = Mathf.Cos(startAngleRad + f * d);
            // outer vertice
            vertices.Add(new Vector3(sin * outerRadius, cos * outerRadius));
            uvs.Add(new Vector2(1, f));
            colors.Add(outerColor);
            // inner vertice
            vertices.Add(new Vector3(sin * innerRadius, cos * innerRadius));
            uvs.Add(new Vector2(0, f));
            colors.Add(innerColor);

            // section triangles
            if (i > 0) {
                if (stripped == 0 || i % stripped == 0) {
                    int j = 2 * i - 2;
                    faces.Add(j + 0); faces.Add(j + 2); faces.Add(j + 1);
                    faces.Add(j + 1); faces.Add(j + 2); faces.Add(j + 3);
                }
            }
        }

        var mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.colors = colors.ToArray();
        mesh.triangles = faces.ToArray();
        mesh.Optimize();
        return mesh;
    }
}
