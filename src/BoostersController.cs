/*
 * Keeps the running boosters in a static dictionary keyed by booster kind and updates each one
 * every frame. Add starts a booster when no booster of that kind is running and passes Remove, so
 * the booster can have itself destroyed and dropped. When the game ends, every running booster is
 * deactivated and a callback that clears the dictionary is passed along.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoostersController : MonoBehaviour
{
    private static Dictionary<eBooster, BoosterBase> _boosters;

    private void Awake()
    {
        _boosters = new Dictionary<eBooster, BoosterBase>();
        DefaultObject<IGameManager>.Value.OnGameEnd += RemoveAll;
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnGameEnd -= RemoveAll;
    }

    private void Update()
    {
        _boosters.ForEach(b => b.Value.OnUpdate(Time.deltaTime));
    }

    public static bool Contains(eBooster booster)
    {
        return _boosters.ContainsKey(booster);
    }

    public static void Add(BoosterBase booster)
    {
        if (_boosters.ContainsKey(booster.Booster))
            return;

        // Init runs before the entry is added; a booster turned away as a duplicate is never
        // initialised.
        booster.Init(Remove);
        _boosters.Add(booster.Booster, booster);
    }

    private static void Remove(BoosterBase booster)
    {
        if (_boosters.ContainsKey(booster.Booster))
        {
            Destroy(_boosters[booster.Booster]);
            _boosters.Remove(booster.Booster);
        }
    }

    private static void RemoveAll()
    {
        // Iterates a copy because each Deactivate calls Remove, which edits the dictionary.
        _boosters.Values.ToList()
            .ForEach(b => b.Deactivate(), () => { _boosters.Clear(); });
    }
}
