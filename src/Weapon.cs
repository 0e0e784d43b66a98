/*
 * Per-weapon settings and scene references set in the Inspector: kind, ammo, shot interval, laser
 * and aim flags, bullet offsets, particle effects and bullet spawn points.
 */
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour {
  public enum Type {
    pistol,
    revolver,
    auto,
    shotgun,
    snip,
    gran,
    knife,
    grenades
  };
  [Header ("Настройки")]
  public Type type;
  public int ammo;
  public float timeShot = 0.1f;
  public bool isLaser;
  public bool isAim;
  public Vector3 bulletUpOtV3;
  public Vector3 bulletUpDoV3;

  [Header ("Объекты и ресурсы")]
  public List<GameObject> stateObjList;
  public List<GameObject> laserObjList;
  public List<AudioSource> shotSndList;

  public ParticleSystem particle;
  public ParticleSystem particleAim;
  public ParticleSystem particleGran;
  public Transform[] bulletPoint;
  [HideInInspector]
  public Vector3 startParticle;

  /// <summary>
  /// Records the particle system's starting local position, so particle must be assigned before
  /// Start runs.
  /// </summary>
  void Start () {
    startParticle = particle.transform.localPosition;
  }
}
