/*
 * Base of the special-offer settings assets (art and prefab names of an offer's window parts).
 */
using UnityEngine;

public class SpecialOfferSO : ScriptableObject
{
}
