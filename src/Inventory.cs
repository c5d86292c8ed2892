/*
 * Static crystal and lives counts. Crystals are persisted in PlayerConfig and read from it on
 * every access, and changes notify listeners through a static delegate. Initialize seeds crystals
 * only once per player and resets lives from config on every call.
 */
using UnityEngine;

public class Inventory
{
    // Callback Delegates
    public delegate void CrystalsChangedDelegate();
    /// <summary>
    /// Starts empty so that it can be invoked without subscribers.
    /// </summary>
    public static CrystalsChangedDelegate onCrystalsChangedDelegate = delegate()
    {
    };

    public static void Initialize()
    {
        bool isInitialized = PlayerConfig.Get<bool>("InventoryQuantitiesInitialized", false);

        if (!isInitialized)
        {
            PlayerConfig.Set<bool>("InventoryQuantitiesInitialized", true);
            Crystals = AppConfig.Get<int>("Gameplay.InitialCrystalsAmount", 0);
        }

        // Lives are not persisted and return to the configured count on each Initialize.
        Lives = AppConfig.Get<int>("Gameplay.NumLives", 5);
    }

    public static int Lives
    {
        get
        {
            return _lives;
        }
        set
        {
            _lives = value;
        }
    }

    public static int CrystalsMultiplier = 1;

    public static int Crystals
    {
        get
        {
            // A cached value of -1 marks the first read: that read fires the change delegate once,
            // and every read reloads the value from PlayerConfig.
            bool isUninitialized = false;
            if (_crystals < 0)
            {
                isUninitialized = true;
            }

            _crystals = PlayerConfig.Get<int>("Crystals", 0);

            if (isUninitialized)
            {
                onCrystalsChangedDelegate();
            }

            return _crystals;
        }
        set
        {
            // Writes and notifies only when the value differs from the cache, so setting an equal
            // value does nothing.
            if (_crystals != value)
            {
                PlayerConfig.Set<int>("Crystals", value);

                _crystals = value;

                onCrystalsChangedDelegate();
            }
        }
    }

    private static int _crystals = -1;
    private static int _lives = 0;
}
