/*
 * Scene contract exposing the galaxy body list, its first and last bodies, the camera, and galaxy
 * body state rebuilding.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IGameSceneConfig
{
    void CreateNewGalaxyBodyState(bool game = true);
    GalaxyBodyBase GetFirstGalaxyBody();
    GalaxyBodyBase GetLastGalaxyBody();
    List<GalaxyBodyBase> GalaxyBodies { get; }
    Camera GameCamera { get; }
}
