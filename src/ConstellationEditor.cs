/*
 * Empty component that only makes a ConstellationController required on its object.
 */
using Bejeweled;
using Bejeweled.Content;
using Bejeweled.Content.Proto.Constellations;
using UnityEngine;

[RequireComponent(typeof(ConstellationController))]
public class ConstellationEditor : MonoBehaviour
{
}
