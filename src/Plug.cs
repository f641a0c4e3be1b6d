/*
 * Concrete Shape with no members of its own; all its behaviour comes from Shape.
 */
using UnityEngine;

public class Plug : Shape
{
}
