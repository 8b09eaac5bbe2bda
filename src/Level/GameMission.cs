/*
 * Describes one mission as an asset: Id keys lookups and player progress, Value is the starting
 * best score, and Competitive and Length filter where it appears.
 */
using Sirenix.OdinInspector;
using Types;
using UnityEngine;

namespace Level
{
  public class GameMission : SerializedScriptableObject
  {
    /*-----------------------------------*/
    /* ---------- PROPERTIES ----------- */
    /*-----------------------------------*/
    public int Id;
    public int ItemId;
    public int Value;
    public bool Competitive;
    
    public string Name;
    public string TranslationKey;
    public Sprite Sprite;
    public MissionType Type;
    public DifficultyType Length;
  }
}
