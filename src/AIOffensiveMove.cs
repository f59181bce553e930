/*
 * Groups an acting entity, its move, the target entity and a priority.
 */
using UnityEngine;

public class AIOffensiveMove {

   public BoardEntity actingEntity;
   public TurnActionMove move;
   public BoardEntity targetEntity;
   public float priority;

}
