/*
 * Concrete Shape that adds nothing, so it uses every inherited default behaviour.
 */
using UnityEngine;

public class BasicShape : Shape
{
}
