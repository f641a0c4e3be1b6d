/*
 * A node of the shape chooser tree: a value compared against inputs, a child list for the next
 * layer, and, on type-layer leaves, the ShapeConfig. Copying the struct copies the list reference,
 * not the list.
 */
using System.Collections.Generic;
using UnityEngine;

public struct chooserNode
{
    public int value;
    public List<chooserNode> list;
    public ShapeConfig shapeConfig;

    public chooserNode(int value, List<chooserNode> list = null, ShapeConfig shapeConfig = null) {
        this.value = value;
        this.list = list;
        this.shapeConfig = shapeConfig;
    }
}
