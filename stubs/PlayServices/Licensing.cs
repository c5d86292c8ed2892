// Stands in for the store's licence check service: the licence is always refused, so the game
// stays in trial.
using System;
using UnityEngine;

namespace PlayServices
{
    public static class Licensing
    {
        public static void CheckLicense(Action<bool> onAnswer)
        {
            Debug.Log("Licensing: licence refused");
            onAnswer(false);
        }
    }
}
