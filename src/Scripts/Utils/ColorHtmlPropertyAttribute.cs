/*
 * An empty attribute with no members that serves only to mark fields.
 */
using UnityEngine;

public class ColorHtmlPropertyAttribute : PropertyAttribute
{
}
