/*
 * Builds a terrain grid mesh centred on the origin from a height map, keeping every
 * 2^levelOfDetail-th vertex, with heights shaped by a curve and a multiplier.
 */
using UnityEngine;

public class MeshGenerator
{
    public static QuadrantMesh generateTerrainMesh(float[,] heightMap, float heightMultiplier, AnimationCurve heightCurve, int levelOfDetail){
        int width = heightMap.GetLength(0);
        int height = heightMap.GetLength(1);
        // The half-extents centre the mesh: width 5 gives 2, so x runs from -2 to 2.
        float meshWidth = (width-1)/2f;
        float meshHeight = (height-1)/2f;

        // With width 241 at level 2 the step is 4, giving 240/4+1 = 61 vertices per row.
        int meshSimplificationIncrement = (levelOfDetail==0)?1:(int)Mathf.Pow(2,levelOfDetail);
        int verticesPerLine = (width-1)/meshSimplificationIncrement+1;

        QuadrantMesh meshData = new QuadrantMesh(width,height);
        int vertexIndex = 0;
        for(int z=0; z<height; z=z+meshSimplificationIncrement){
            for(int x=0; x<width; x=x+meshSimplificationIncrement){

                meshData.vertices[vertexIndex] = new Vector3(x-meshWidth,heightCurve.Evaluate(heightMap[x,z])*heightMultiplier,z-meshHeight);
                meshData.uvs[vertexIndex] = new Vector2((float) x/width,(float) z/height);

                // The last row and column start no cell; each other vertex starts two triangles
                // reaching the next row through verticesPerLine.
                if(x < width - 1 && z < height -1){
                    meshData.addTriangle(vertexIndex,vertexIndex+verticesPerLine+1,vertexIndex+verticesPerLine);
                    meshData.addTriangle(vertexIndex+verticesPerLine+1,vertexIndex,vertexIndex+1);
                }
                vertexIndex++;
            }
        }
        return meshData;
    }
}
