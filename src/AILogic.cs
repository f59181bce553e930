/*
 * Plays a computer-controlled side: it places that side's entities during setup, scores each move
 * its entities could make this turn, and submits one of the best-scoring moves. Init must run
 * first, because it stores the game, the AI settings and both players in static fields that every
 * other method reads. CalculateTurnSequenceCo runs as a coroutine across frames. It estimates
 * danger from opponent entities, fills per-entity values in each destination tile's dictionaries,
 * weights each move through ParsePersonality and sorts the list by weight. ConfirmMove then
 * chooses from the front of that sorted list, while OnEndTurn and OnEntityCaptured change the
 * aggression factor that scales the weights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AILogic
{
   /// <summary>
   /// Set by Init and nulled by Clear; the placement and turn methods dereference it, so they need
   /// Init to have run.
   /// </summary>
   private static Game game;
   private static AI ai;

   public static Player aiPlayer;
   public static Player aiOpponent;

   /// <summary>
   /// Refilled at the start of each turn calculation from the board.
   /// </summary>
   private static List<BoardEntity> aiEntities;
   /// <summary>
   /// Actions of AI entities that may act this turn, with reveal and activate actions removed, so
   /// only moves are scored.
   /// </summary>
   private static List<TurnAction> validAiEntityActions;
   /// <summary>
   /// Only recomputed when the game has no current turn; otherwise the list from the previous
   /// calculation is used again.
   /// </summary>
   private static List<TurnAction> validOppEntityActions;

   private static List<BoardEntity> oppEntities;
   /// <summary>
   /// Opponent entities the AI player cannot see and that are not known fighters; the two power
   /// lists below run parallel to it.
   /// </summary>
   private static List<BoardEntity> unknownOppEntities = new List<BoardEntity>();
   private static List<int> unknownOppDefPowerList;
   private static List<int> unknownOppAttPowerList;

   /// <summary>
   /// AI entity count minus opponent entity count, taken at the start of each calculation; negative
   /// when the AI is outnumbered.
   /// </summary>
   private static int entityDifference;

   /// <summary>
   /// Every scored candidate move over all AI entities, sorted by descending aiWeight at the end of
   /// the calculation; ConfirmMove reads from index 0.
   /// </summary>
   public static List<TurnAction> allPossibleTurnActions = new List<TurnAction>();
   /// <summary>
   /// The same candidates grouped by entity; each list keeps the descending weight order because it
   /// is built from the sorted list.
   /// </summary>
   public static Dictionary<BoardEntity, List<TurnAction>> entityPossibleTurnActions = new Dictionary<BoardEntity, List<TurnAction>>();

   /// <summary>
   /// Starts at ai.aggression, grows in OnEndTurn and returns to ai.aggression in OnEntityCaptured;
   /// it multiplies weights on contested tiles.
   /// </summary>
   public static float currentAggression = 0;

   /////////////////////////////////////////////////////////
   // PUBLIC METHODS
   /////////////////////////////////////////////////////////

   public static void Init(Game game, Player aiPlayer, Player opponent)
   {
      AILogic.game = game;
      ai = game.settings.ai;
      AILogic.aiPlayer = aiPlayer;
      AILogic.aiOpponent = opponent;
      currentAggression = ai.aggression;
   }

   /// <summary>
   /// Wraps a single text type in a list for the overload below.
   /// </summary>
   public static float TriggerDialogue(Lexicon.CharacterTextType type, bool isTimed = true)
   {
      return TriggerDialogue(new List<Lexicon.CharacterTextType>() { type }, isTimed);
   }

   /// <summary>
   /// Looks up this AI character's line for each type and drops empty ones; returns what the chat
   /// box Display returns, or 0 when no line was found.
   /// </summary>
   public static float TriggerDialogue(List<Lexicon.CharacterTextType> types, bool isTimed = true)
   {
      List<string> texts = new List<string>();
      for (int i = 0; i < types.Count; i++)
      {
         var txt = Lexicon.GetCharacterText(types[i], ai.character);
         if (txt.Length > 0)
         {
            texts.Add(txt);
         }
      }

      if (texts.Count > 0)
      {
         return GameUIManager.instance.player2Panel.chatBox.Display(texts, isTimed);
      }

      return 0f;
   }

   public static void ResetDialogue()
   {
      GameUIManager.instance.player2Panel.chatBox.Reset();
   }

   /// <summary>
   /// The entity lists, action lists and aggression are left as they are; Init resets aggression on
   /// the next game.
   /// </summary>
   public static void Clear()
   {
      game = null;
      aiPlayer = null;
      aiOpponent = null;
   }

   /// <summary>
   /// Places only entities that have no position yet. The order matters: command ship first, then
   /// minefields, then, for EXPERT, doomstars and dreadnoughts, each removing its tile from the row
   /// lists. The board's random placement fills in whatever is left.
   /// </summary>
   public static void PlaceBoardEntities()
   {
      int rnd;

      List<BoardEntity> unplacedSelectionEntities = game.board.GetBoardEntitiesByPlayer(aiPlayer).FindAll(x => x.position == null);
      List<BoardPosition> availableSelectionPositions = game.board.GetSelectionPositions(aiPlayer);

      // For player 0 the back row is the largest y among the selection positions and for player 1
      // the smallest; the 999 sentinels are replaced by the first position. Example: player 0 with
      // selection rows y 0 to 2 gets back row y 2 and front row y 0.
      int backRowPosY = aiPlayer.id == 0 ? -999 : 999;
      foreach (BoardPosition pos in availableSelectionPositions)
      {
         if (aiPlayer.id == 0) backRowPosY = Mathf.Max(backRowPosY, pos.y);
         else backRowPosY = Mathf.Min(backRowPosY, pos.y);
      }
      List<BoardPosition> backRowPositions = availableSelectionPositions.FindAll(pos => pos.y == backRowPosY);

      int frontRowPosY = aiPlayer.id == 0 ? 999 : -999;
      foreach (BoardPosition pos in availableSelectionPositions)
      {
         if (aiPlayer.id == 0) frontRowPosY = Mathf.Min(frontRowPosY, pos.y);
         else frontRowPosY = Mathf.Max(frontRowPosY, pos.y);
      }
      List<BoardPosition> frontRowPositions = availableSelectionPositions.FindAll(pos => pos.y == frontRowPosY);

      // Place command ship 
      BoardEntity commandShip = unplacedSelectionEntities.Find(ent => ent.IsCommandShip());
      if (commandShip != null)
      {
         // BASIC and GOOD put the command ship on a random back-row tile. In INTRO or FULL mode,
         // EXPERT also allows the front-row tile in column 2 for player 0 or column width-3 for
         // player 1. In other modes EXPERT uses the back row.
         switch (ai.setupIntelligence)
         {
            case AI.SetupIntelligence.BASIC:
            case AI.SetupIntelligence.GOOD:
               rnd = UnityEngine.Random.Range(0, backRowPositions.Count);
               commandShip.SetPosition(backRowPositions[rnd]);
               backRowPositions.RemoveAt(rnd);
               break;
            case AI.SetupIntelligence.EXPERT:
               if (game.settings.mode == Game.Mode.INTRO || game.settings.mode == Game.Mode.FULL)
               {
                  List<BoardPosition> availablePositions = new List<BoardPosition>(backRowPositions);
                  if (aiPlayer.id == 0) availablePositions.AddRange(frontRowPositions.FindAll(_pos => _pos.x == 2));
                  else if (aiPlayer.id == 1) availablePositions.AddRange(frontRowPositions.FindAll(_pos => _pos.x == game.board.width - 3));

                  rnd = UnityEngine.Random.Range(0, availablePositions.Count);
                  BoardPosition selectedPosition = availablePositions[rnd];
                  commandShip.SetPosition(selectedPosition);
                  // Removed from both lists because the chosen tile may come from either row;
                  // removing a tile a list lacks changes nothing.
                  backRowPositions.Remove(selectedPosition);
                  frontRowPositions.Remove(selectedPosition);
               }
               else
               {
                  rnd = UnityEngine.Random.Range(0, backRowPositions.Count);
                  commandShip.SetPosition(backRowPositions[rnd]);
                  backRowPositions.RemoveAt(rnd);
               }
               break;
         }
         availableSelectionPositions.Remove(commandShip.position);
      }

      // Place minefield in front row
      unplacedSelectionEntities.FindAll(ent => ent.IsMinefield()).ForEach(ent =>
      {
         // Up to 51 random front-row tries per minefield. If no try passes the EXPERT check, that
         // minefield is left for the random placement at the end.
         for (int j = 50; j >= 0; j--)
         {
            rnd = UnityEngine.Random.Range(0, frontRowPositions.Count);
            BoardPosition pos = frontRowPositions[rnd];

            bool isAppropriatePosition = true;
            if (ai.setupIntelligence == AI.SetupIntelligence.EXPERT)
            {
               // EXPERT rejects a front-row tile when the tile one row behind it (y+1 for player
               // 0, y-1 for player 1) holds the AI's command ship.
               BoardPosition posBehind = pos.Clone();
               if (aiPlayer.id == 0) posBehind.y += 1;
               if (aiPlayer.id == 1) posBehind.y -= 1;

               BoardEntity entityAtPosBehind = game.board.GetBoardEntityByPositionAndPlayer(posBehind, aiPlayer);

               if(entityAtPosBehind != null && entityAtPosBehind.type == BoardEntity.Type.COMMAND_SHIP)
               {
                 isAppropriatePosition = false;
               }
            }
            if (isAppropriatePosition)
            {
               ent.SetPosition(pos);
               frontRowPositions.Remove(pos);
               availableSelectionPositions.Remove(ent.position);
               break;
            }
         }
      });

      // EXPERT puts doomstars and dreadnoughts on random remaining front-row tiles for as long as
      // any are left.
      if (ai.setupIntelligence == AI.SetupIntelligence.EXPERT)
      {
         List<BoardEntity> selLargeEnts = unplacedSelectionEntities.FindAll(_ent => _ent.type == BoardEntity.Type.DOOMSTAR || _ent.type == BoardEntity.Type.DREADNOUGHT);
         for (int i = 0; i < selLargeEnts.Count; i++)
         {
            BoardEntity ent = selLargeEnts[i];
            if (frontRowPositions.Count > 0)
            {
               rnd = UnityEngine.Random.Range(0, frontRowPositions.Count);
               ent.SetPosition(frontRowPositions[rnd]);
               frontRowPositions.RemoveAt(rnd);
            }
         }
      }

      // Fill in the rest of the spaces
      game.board.RandomlyPlaceBoardEntities(aiPlayer);
   }

   public static void CalculateTurnSequence()
   {
      // Returns at once; allPossibleTurnActions and entityPossibleTurnActions are only complete
      // after the coroutine finishes on later frames.
      GameRender.instance.StartCoroutine(CalculateTurnSequenceCo());
   }

   public static IEnumerator CalculateTurnSequenceCo()
   {
      Debug.Log("AILogic.CalculateTurnSequenceCo() - aggression:" + currentAggression);

      // A one-in-four chance to show a thinking line, followed by a short pause.
      float rnd = UnityEngine.Random.Range(0, 1f);
      if (rnd < 0.25f)
      {
         TriggerDialogue(Lexicon.CharacterTextType.Thinking);
         yield return new WaitForSeconds(0.2f);
      }

      int len = 0, len2 = 0, len3 = 0;
      int i, j, k, l;

      Board board = Game.instance.board;

      aiEntities = board.GetBoardEntitiesByPlayer(aiPlayer);
      oppEntities = board.GetBoardEntitiesByPlayer(aiOpponent);

      entityDifference = aiEntities.Count - oppEntities.Count;

      // Cache the states of the board entities and tiles
      len = aiEntities.Count;
      // Original positions are stored first because candidates below move entities with
      // SetPosition and restore them with ResetToOriginalPosition.
      for (i = 0; i < len; i++)
      {
         aiEntities[i].StoreOriginalPosition();
         aiEntities[i].ResetAI();
      }

      // Every tile's AI state is reset before this turn's per-entity values are written into its
      // dictionaries.
      for (i = 0; i < board.width; i++)
      {
         for (j = 0; j < board.length; j++)
         {
            board.tiles[i, j].ResetAI();
         }
      }

      unknownOppEntities.Clear();
      len = oppEntities.Count;
      for (i = 0; i < len; i++)
      {
         BoardEntity entity = oppEntities[i];
         if (!entity.CanPlayerSee(aiPlayer) && !entity.isKnownFighter)
         {
            unknownOppEntities.Add(entity);
         }
      }

      unknownOppDefPowerList = new List<int>();
      unknownOppAttPowerList = new List<int>();
      int totalUnknownOppAttPower = 0;
      int totalUnknownOppDefPower = 0;
      // The unknown entities' powers are averaged and passed to every EstimatePowerByAI call.
      // Example: unknown defences 2, 4 and 6 give avgUnknownDefPower 4.
      for (i = 0; i < unknownOppEntities.Count; i++)
      {
         BoardEntity unknownOppEntity = unknownOppEntities[i];
         int defPower = unknownOppEntity.GetPower(BoardEntity.PowerType.DEFENCE);
         unknownOppDefPowerList.Add(unknownOppEntity.GetPower(BoardEntity.PowerType.DEFENCE));
         totalUnknownOppDefPower += defPower;

         int attPower = unknownOppEntity.GetPower(BoardEntity.PowerType.ATTACK);
         unknownOppAttPowerList.Add(attPower);
         totalUnknownOppAttPower += attPower;
      }
      float avgUnknownAttPower = totalUnknownOppAttPower / (float)unknownOppAttPowerList.Count;
      float avgUnknownDefPower = totalUnknownOppDefPower / (float)unknownOppDefPowerList.Count;
      Debug.Log("--avgUnknownDefPower:" + avgUnknownDefPower);


      if (Game.instance.currentTurn == null)
      {
         validOppEntityActions = Game.instance.GetValidBoardEntitiesToAct(aiOpponent);
      }

      len = validOppEntityActions.Count;
      Debug.Log("---validOppEntityActions.Count:" + validOppEntityActions.Count);
      // Yields one frame so that the scoring below runs on the next frame.
      yield return null;

      validAiEntityActions = Game.instance.GetValidBoardEntitiesToAct(aiPlayer);
      Debug.Log("---validAiEntityActions.Count:" + validAiEntityActions.Count);

      validAiEntityActions.RemoveAll((action) => action.type == TurnAction.Type.REVEAL_ENTITY || action.type == TurnAction.Type.ACTIVATE_ENTITY);

      allPossibleTurnActions.Clear();

      // True when there is no turn yet or the turn has no actions. Later actions in the same turn
      // take the other-entity adjustment below, and only the first action takes the support
      // estimate.
      bool isFirstActionInTurn = Game.instance.currentTurn == null || Game.instance.currentTurn.actions.Count == 0;

      len = validAiEntityActions.Count;
      // For each AI entity, first measure the danger at its current tile, then score each
      // destination it can reach.
      for (i = 0; i < len; i++)
      {
         TurnAction aiEntityAction = validAiEntityActions[i];
         List<TurnAction> possibleTurnActions = aiEntityAction.boardEntity.GetAllPossibleMoveTurnActions(false);
         BoardTile currentBoardTile = board.tiles[aiEntityAction.boardEntity.position.x, aiEntityAction.boardEntity.position.y];

         len3 = validOppEntityActions.Count;
         // Each living opponent uses its real moves if the AI can see it or it is a known fighter,
         // and unknown moves otherwise. A move ending on this entity's tile raises
         // aiImmediateDanger to the largest defence estimate. Above 0.1 it also raises that
         // opponent's aiThreatToAI, scaled by 200 for the command ship, so a threat of 0.5 becomes
         // 100.
         for (k = 0; k < len3; k++)
         {
            TurnAction oppAction = validOppEntityActions[k];

            if (!oppAction.boardEntity.IsAlive()) continue;

            //Calculate potential threat to this entity from opponent
            List<TurnActionMove> newOppPotentialMoves = null;
            if (oppAction.boardEntity.CanPlayerSee(aiPlayer) || oppAction.boardEntity.isKnownFighter) newOppPotentialMoves = oppAction.boardEntity.GetPossibleActionMoves(false);
            else newOppPotentialMoves = oppAction.boardEntity.GetUnknownPossibleActionMoves();

            l = newOppPotentialMoves.Count - 1;
            while (l >= 0)
            {
               if (newOppPotentialMoves[l].endPosition == aiEntityAction.boardEntity.position)
               {
                  float threat = oppAction.boardEntity.EstimatePowerByAI(BoardEntity.PowerType.DEFENCE, avgUnknownDefPower, aiEntityAction.boardEntity.type);

                  if (threat > aiEntityAction.boardEntity.aiImmediateDanger)
                  {
                     aiEntityAction.boardEntity.aiImmediateDanger = threat;
                  }

                  if (threat > 0.1f)
                  {
                     float aiThreat = threat * (aiEntityAction.boardEntity.IsCommandShip() ? 200 : 1);

                     if (aiThreat > oppAction.boardEntity.aiThreatToAI)
                     {
                        oppAction.boardEntity.aiThreatToAI = aiThreat;
                     }
                  }
               }

               l -= 1;
            }
         }

         len2 = possibleTurnActions.Count;
         for (j = 0; j < len2; j++)
         {
            TurnAction possibleTurnAction = possibleTurnActions[j];
            TurnActionMove lastMove = possibleTurnAction.subMoves[possibleTurnAction.subMoves.Count - 1];

            BoardTile targetBoardTile = board.tiles[lastMove.endPosition.x, lastMove.endPosition.y];

            // Only one route per entity per destination tile is kept. A new route replaces the
            // stored one when it has no more sub-moves: a 2-sub-move route replaces a stored 2 or
            // 3, but a 3-sub-move route is skipped against a stored 2.
            int blackHoleCount = possibleTurnAction.subMoves.Count - 1;
            TurnAction existingTurnActionToThisPosition;
            if (targetBoardTile.aiBlackHolesUsedPosition.TryGetValue(aiEntityAction.boardEntity, out existingTurnActionToThisPosition))
            {
               if (blackHoleCount < existingTurnActionToThisPosition.subMoves.Count)
               {
                  allPossibleTurnActions.Remove(existingTurnActionToThisPosition);
               }
               else
               {
                  continue;
               }
            }

            // ParsePersonality reads this entry to count the black holes used.
            targetBoardTile.aiBlackHolesUsedPosition[aiEntityAction.boardEntity] = possibleTurnAction;

            int myAttackingPower = aiEntityAction.boardEntity.GetPower(BoardEntity.PowerType.ATTACK);
            int myDefendingPower = aiEntityAction.boardEntity.GetPower(BoardEntity.PowerType.DEFENCE);

            BoardEntity targetBoardEntity = board.GetBoardEntityByPositionAndPlayer(lastMove.endPosition, aiOpponent);

            // The command ship doesn't move onto an opponent entity
            if (targetBoardEntity != null && possibleTurnAction.boardEntity.type == BoardEntity.Type.COMMAND_SHIP) continue;

            // The entity is moved to the destination for the look-ahead and reach checks;
            // ResetToOriginalPosition below puts it back.
            lastMove.boardEntity = aiEntityAction.boardEntity;
            lastMove.boardEntity.SetPosition(lastMove.endPosition);

            // Cache a dictionary of all unique subsequent attacking calculations
            targetBoardTile.aiEstimatedDefence[lastMove.boardEntity] = 0f;
            // Zeroing these entries makes each key exist, so ParsePersonality can index them
            // without a lookup failing.
            targetBoardTile.aiSubsequentDanger[lastMove.boardEntity] = 0f;
            targetBoardTile.aiSubsequentAttackingPotential[lastMove.boardEntity] = 0f;

            // Cache a dictionary of the target cell subsequent attacking dangers
            targetBoardTile.aiAttackingPower[lastMove.boardEntity] = 0f;
            targetBoardTile.aiDefendingPower[lastMove.boardEntity] = 0f;

            // Looks one move ahead from the destination. Each opponent entity found at any
            // sub-move end overwrites the potential with its defence estimate, so the last one
            // found counts. Estimates of 998 or more are set to zero.
            List<TurnAction> potentialMovesNextTurn = lastMove.boardEntity.GetAllPossibleMoveTurnActions(true);
            len3 = potentialMovesNextTurn.Count;
            for (k = 0; k < len3; k++)
            {
               TurnAction potentialMoveNextTurn = potentialMovesNextTurn[k];
               int subMoveCount = potentialMoveNextTurn.subMoves.Count;

               for (l = 0; l < subMoveCount; l++)
               {
                  BoardEntity oppBoardEntity = Game.instance.board.GetBoardEntityByPositionAndPlayer(potentialMoveNextTurn.subMoves[l].endPosition, aiOpponent);
                  if (oppBoardEntity != null)
                  {
                     targetBoardTile.aiSubsequentAttackingPotential[lastMove.boardEntity] = oppBoardEntity.EstimatePowerByAI(BoardEntity.PowerType.DEFENCE, avgUnknownDefPower, possibleTurnAction.boardEntity.type);
                     if (targetBoardTile.aiSubsequentAttackingPotential[lastMove.boardEntity] >= 998f)
                     {
                        targetBoardTile.aiSubsequentAttackingPotential[lastMove.boardEntity] = 0;
                     }
                  }
               }
            }

            // Check defence stats for target tile
            if (targetBoardEntity != null && targetBoardEntity.IsAlive()
                 && targetBoardEntity.position == lastMove.boardEntity.position)
            {
               // Only a living opponent entity still standing on the destination gives that tile a
               // defence estimate.
               targetBoardTile.aiEstimatedDefence[lastMove.boardEntity] = targetBoardEntity.EstimatePowerByAI(BoardEntity.PowerType.DEFENCE, avgUnknownDefPower, possibleTurnAction.boardEntity.type);
            }

            // Check surrounding targetable threats at the target tile
            len3 = validOppEntityActions.Count;
            // Any living opponent that can reach the destination sets aiSubsequentDanger to its
            // attack estimate, and later matches overwrite earlier ones.
            for (k = 0; k < len3; k++)
            {
               TurnAction oppAction = validOppEntityActions[k];

               if (!oppAction.boardEntity.IsAlive()) continue;

               //Calculate potential threat to this entity from opponent
               List<TurnActionMove> newOppPotentialMoves = null;
               if (oppAction.boardEntity.CanPlayerSee(aiPlayer) || oppAction.boardEntity.isKnownFighter) newOppPotentialMoves = oppAction.boardEntity.GetPossibleActionMoves(false);
               else newOppPotentialMoves = oppAction.boardEntity.GetUnknownPossibleActionMoves();

               l = newOppPotentialMoves.Count - 1;
               while (l >= 0)
               {
                  if (newOppPotentialMoves[l].endPosition == lastMove.boardEntity.position)
                  {
                     targetBoardTile.aiSubsequentDanger[lastMove.boardEntity] = oppAction.boardEntity.EstimatePowerByAI(BoardEntity.PowerType.ATTACK, avgUnknownAttPower, possibleTurnAction.boardEntity.type);
                  }

                  l -= 1;
               }
            }

            lastMove.boardEntity.ResetToOriginalPosition();

            // Remove this ai entity from the attack promises if it is not the first action in the turn.
            if (!isFirstActionInTurn)
            {
               // For a later action in the turn, if another AI entity already stands on the target
               // tile, attacking power drops to zero when that entity's attack beats the
               // opponent's defence there. Otherwise that entity's attack is added.
               BoardEntity myEntityAtTargetTile = Game.instance.board.GetBoardEntityByPositionAndPlayer(lastMove.endPosition, aiPlayer);
               BoardEntity oppEntityAtTargetTile = Game.instance.board.GetBoardEntityByPositionAndPlayer(lastMove.endPosition, aiOpponent);

               if (myEntityAtTargetTile != null && myEntityAtTargetTile != lastMove.boardEntity)
               {
                  if (myEntityAtTargetTile.GetPower(BoardEntity.PowerType.ATTACK) > oppEntityAtTargetTile.GetPower(BoardEntity.PowerType.DEFENCE))
                  {
                     myAttackingPower = 0;
                  }
                  else
                  {
                     myAttackingPower += myEntityAtTargetTile.GetPower(BoardEntity.PowerType.ATTACK);
                  }
               }
            }

            // Adjust tile danger with support power
            lastMove.boardEntity.SetPosition(lastMove.endPosition);
            // Support is counted only for a fighter's first action against an occupied tile. It
            // adds the single largest attack among other fighters that can also end on that tile,
            // not their sum, so supporters with 3 and 5 add 5.
            int potentialSupportPower = 0;

            if (isFirstActionInTurn && aiEntityAction.boardEntity.IsFighter() && targetBoardEntity != null)
            {
               // Set during the search for supporters and cleared right after it, around the other
               // fighters' move generation.
               aiEntityAction.boardEntity.aiIsBeingIgnored = true;
               for (k = 0; k < len; k++)
               {
                  TurnAction otherAiEntityAction = validAiEntityActions[k];
                  if (otherAiEntityAction.boardEntity != aiEntityAction.boardEntity && otherAiEntityAction.boardEntity.IsFighter())
                  {
                     List<TurnAction> otherPossibleTurnActions = otherAiEntityAction.boardEntity.GetAllPossibleMoveTurnActions(false);
                     for (l = otherPossibleTurnActions.Count - 1; l >= 0; l--)
                     {
                        TurnAction otherPossibleTurnAction = otherPossibleTurnActions[l];
                        if (otherPossibleTurnAction.subMoves[otherPossibleTurnAction.subMoves.Count - 1].endPosition == lastMove.endPosition)
                        {
                           int otherAttackPower = otherAiEntityAction.boardEntity.GetPower(BoardEntity.PowerType.ATTACK);
                           if (otherAttackPower > potentialSupportPower)
                           {
                              potentialSupportPower = otherAttackPower;
                           }
                        }
                     }
                  }
               }
               aiEntityAction.boardEntity.aiIsBeingIgnored = false;
            }
            lastMove.boardEntity.ResetToOriginalPosition();

            // Check support power
            myAttackingPower += potentialSupportPower;
            targetBoardTile.aiAttackingPower[lastMove.boardEntity] = myAttackingPower;
            targetBoardTile.aiDefendingPower[lastMove.boardEntity] = myDefendingPower;

            if (aiEntityAction.boardEntity.type == BoardEntity.Type.DOOMSTAR)
            {
               Debug.Log("DOOMSTARRRRRRRRRRR - targetBoardTile.aiAttackingProspect[move.boardEntity]:" + targetBoardTile.aiEstimatedDefence[lastMove.boardEntity] + ", targetBoardTile.aiSubsequentDanger[move.boardEntity]:" + targetBoardTile.aiSubsequentDanger[lastMove.boardEntity] + ", dir:" + (lastMove.endPosition - lastMove.boardEntity.position));
            }

            // The weight combines the tile values written above with this entity's attacking and
            // defending powers.
            possibleTurnAction.aiWeight = ParsePersonality(aiPlayer.ai, lastMove.boardEntity, myAttackingPower, myDefendingPower, targetBoardTile, targetBoardEntity);

            allPossibleTurnActions.Add(possibleTurnAction);
         }
      }

      // The comparison is reversed so the highest weight comes first.
      allPossibleTurnActions.Sort((move1, move2) => move2.aiWeight.CompareTo(move1.aiWeight));

      // Index all possible available moves. AddTurnActionMove Access these options
      entityPossibleTurnActions.Clear();

      len = allPossibleTurnActions.Count;
      for (i = 0; i < len; i++)
      {
         TurnAction possibleTurnAction = allPossibleTurnActions[i];
         List<TurnAction> currentTurnActions;
         if (entityPossibleTurnActions.TryGetValue(possibleTurnAction.boardEntity, out currentTurnActions))
         {
            currentTurnActions.Add(possibleTurnAction);
         }
         else
         {
            entityPossibleTurnActions.Add(possibleTurnAction.boardEntity, new List<TurnAction>() { possibleTurnAction});
         }
      }
   }

   /// <summary>
   /// Picks at random among the best action and the ones after it. An action is included while its
   /// index is below ai.maxPercentile of the list length and its weight is within
   /// ai.maxWeightDifference of the best. Example: 40 actions with maxPercentile 0.1 give
   /// percentileCount 4, so indices 0 to 3 qualify, stopping at the first one whose gap is too
   /// large.
   /// </summary>
   public static void ConfirmMove()
   {
      GameRender.instance.ClearAllBoardTileRenderStates();

      if (allPossibleTurnActions.Count > 0)
      {
         TurnAction bestAction = allPossibleTurnActions[0];

         int totalTurns = allPossibleTurnActions.Count;
         int percentileCount = Mathf.RoundToInt(totalTurns * ai.maxPercentile);
         Debug.Log("---totalTurns:" + totalTurns + ", ai.maxPercentile:" + ai.maxPercentile);
         Debug.Log("---percentileCount:" + percentileCount);

         List<TurnAction> availableActions = new List<TurnAction>();
         availableActions.Add(bestAction);

         for (int i = 1; i < percentileCount && i < totalTurns; i++)
         {
            TurnAction potentialTurnAction = allPossibleTurnActions[i];

            float weightDifference = bestAction.aiWeight - potentialTurnAction.aiWeight;
            if (weightDifference > ai.maxWeightDifference) break;
            availableActions.Add(potentialTurnAction);
         }

         TurnAction selectedTurn = availableActions[UnityEngine.Random.Range(0, availableActions.Count)];
         Debug.Log("---selectedTurn.subMoves.Count:" + selectedTurn.subMoves.Count);
         for (int i = 0; i < selectedTurn.subMoves.Count; i++)
         {
            Game.instance.AddTurnActionMove(selectedTurn.boardEntity, selectedTurn.subMoves[i]);
         }
      }

      // Submitted even when no action was found, so the turn still ends.
      Game.instance.SubmitTurnAction();
   }

   /////////////////////////////////////////////////////////
   // PRIVATE METHODS
   /////////////////////////////////////////////////////////

   private static float ParsePersonality(AI ai, BoardEntity boardEntity, float attackingPower, float defensivePower, BoardTile targetBoardTile, BoardEntity targetBoardEntity)
   {
      // Weights one candidate in one of two ways. If the destination has neither a defender nor
      // danger, the weight favours moving in positive y and strong entities. Otherwise it weighs
      // the fight, scaled by danger and aggression. The command-ship and danger bonus at the end
      // applies in both cases.
      float weight = 0;

      float estimatedDefence = targetBoardTile.aiEstimatedDefence[boardEntity];
      float subsequentDanger = targetBoardTile.aiSubsequentDanger[boardEntity];
      float subsequentPotential = targetBoardTile.aiSubsequentAttackingPotential[boardEntity];
      // The black hole count is the stored route's sub-move count minus one.
      int blackHoleCount = targetBoardTile.aiBlackHolesUsedPosition[boardEntity].subMoves.Count - 1;
      bool canPlayerSeeBoardEntity = targetBoardEntity != null && targetBoardEntity.CanPlayerSee(aiPlayer);

      float attackingPowerDelta = attackingPower - estimatedDefence;

      if (Mathf.Approximately(estimatedDefence, 0f) && Mathf.Approximately(subsequentDanger, 0f))
      {
         // Neither an on coming attack nor subsequent attacks
         BoardPosition dir = targetBoardTile.position - boardEntity.position;
         // A positive y step adds 0.7, no y change adds 0.3 and a negative step subtracts 0.2.
         if (dir.y > 0) weight += 0.7f;
         else if (dir.y == 0) weight += 0.3f;
         else weight -= 0.2f;

         if (attackingPower > 3)
         {
            // Applies only above power 3. Example: attacking power 5 with 2 black holes adds 2 /
            // (10 / 5) = 1.
            weight += blackHoleCount / (10 / attackingPower);
         }

         weight += subsequentPotential * 0.2f;
         weight += attackingPower / 3f;
      }
      else
      {
         if (estimatedDefence > 0.1f)
         {
            // A winning delta must reach 0.1 when the AI has fewer entities than the opponent, and
            // 0 otherwise.
            float minAdvantage = entityDifference >= 0 ? 0 : 0.1f;

            if (attackingPowerDelta >= minAdvantage)
            {
               // Beating a target the AI can see adds 50 plus its defence estimate. Beating an
               // unseen one adds a third of the delta, and a losing fight adds 0.3.
               weight += canPlayerSeeBoardEntity ? 50 + estimatedDefence : attackingPowerDelta / 3f;
            }
            else weight += 0.3f;

            // Weird, but for some reason it likes the negasphere...
            if(boardEntity.type == BoardEntity.Type.NEGASPHERE)
            {
              weight -= 0.1f;
            }

            float statDelta = attackingPower - estimatedDefence;
            // Example: attack 6 against defence 4 with entityDifference -1 gives statDelta 2 + 0 =
            // 2.
            statDelta += (entityDifference + 1) / 2f;
            weight += statDelta;

            // Reached only when a defender exists, since estimatedDefence is set only then. The
            // target's aiThreatToAI is added when the fight is favourable, or when an unseen
            // target has a threat above 50.
            if (statDelta > 0 || (!canPlayerSeeBoardEntity && targetBoardEntity.aiThreatToAI > 50))
            {
               weight += targetBoardEntity.aiThreatToAI;
            }

            // Minefields are good to kill, so kill them
            if(boardEntity.type == BoardEntity.Type.CARRIER
               && targetBoardEntity.state == BoardEntity.State.VISIBLE
               && targetBoardEntity.IsMinefield())
            {
              // A carrier attacking a visible minefield gets a flat bonus.
              weight += 10.0f;
            }

            weight += subsequentPotential * 0.02f;
         }
         else
         {
            // With danger but no defender, the weight grows with the look-ahead potential,
            // attacking power and aggression; at zero aggression it adds nothing.
            weight += subsequentPotential * (attackingPower / 6f) * (currentAggression * 0.5f);
         }

         if (attackingPower > 3)
         {
            weight += blackHoleCount / (10 / attackingPower);
         }

         if (subsequentDanger > 0)
         {
            // The weight is scaled by attack over danger. Example: attack 4 against danger 8
            // halves the weight.
            weight *= attackingPower / subsequentDanger;
         }

         weight *= currentAggression;
      }

      // The command ship, or any entity whose defence is below its immediate danger, gets a bonus
      // on each of its candidates. The command ship gets danger times 100 on tiles with subsequent
      // danger of at most 0.5, and times 2 elsewhere. Example: danger 3 gives 300 versus 6.
      if (boardEntity.GetPower(BoardEntity.PowerType.DEFENCE) < boardEntity.aiImmediateDanger
          || boardEntity.IsCommandShip())
      {
         if (boardEntity.IsCommandShip() && targetBoardTile.aiSubsequentDanger[boardEntity] <= 0.5f)
         {
            weight += boardEntity.aiImmediateDanger * 100;
         }
         else
         {
            weight += boardEntity.aiImmediateDanger * 2;
         }
      }

      return weight;
   }

   public static void OnEndTurn()
   {
      // Aggression rises more when the AI leads. Example: aggressionInc 0.1 with entityDifference
      // 6 adds 0.1 + 0.5 = 0.6, and a negative difference lowers the increase.
      currentAggression += ai.aggressionInc + (entityDifference / 12f);
   }

   public static void OnEntityCaptured()
   {
      currentAggression = ai.aggression;
   }
}
