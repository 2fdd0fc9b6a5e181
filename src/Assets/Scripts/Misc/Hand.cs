/*
 * Declares a Hand class whose private Start and Update methods have empty bodies.
 */
using UnityEngine;

public class Hand
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
