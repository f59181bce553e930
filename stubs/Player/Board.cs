// The stand-in player's board: `tile X Y` and `slot N` point the mouse at a board square or an
// unplaced ship and click, and `show` draws the board as the local player sees it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace PlayerStandIn
{
    static class Board
    {
        static BoardTileRender[,] Squares()
        {
            var game = SceneManager.instance != null ? SceneManager.instance.game : null;
            var squares = game != null && GameRender.instance != null ? GameRender.instance.tileRenders : null;
            return squares != null && squares.Length > 0 ? squares : null;
        }

        static List<T> Shown<T>()
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
        }

        /// <summary>The selection squares beside the board, left to right.</summary>
        static List<BoardTileRender> Slots()
        {
            return Shown<BoardTileRender>().Where(t => t.IsPreSelection()).OrderBy(t => t.transform.position.x).ToList();
        }

        public static void ClickTile(int x, int y)
        {
            var squares = Squares();
            if (squares == null) throw new ArgumentException("No board");
            if (x < 0 || y < 0 || x >= squares.GetLength(0) || y >= squares.GetLength(1)) throw new ArgumentException("No square " + x + " " + y);
            Input.Click(squares[x, y].gameObject);
        }

        public static void ClickSlot(int n)
        {
            var slots = Slots();
            if (n < 1 || n > slots.Count) throw new ArgumentException("No slot " + n + " (there are " + slots.Count + ")");
            Input.Click(slots[n - 1].gameObject);
        }

        /// <summary>Two letters of a ship type: COMMAND_SHIP is CS, CARRIER is CA.</summary>
        static string Code(BoardEntityRender r)
        {
            if (!r.isVisible) return "??";
            var words = r.boardEntity.type.ToString().Split('_');
            var code = words.Length > 1 ? "" + words[0][0] + words[1][0] : words[0].Substring(0, 2);
            return r.boardEntity.owner == Player.me ? code : code.ToLowerInvariant();
        }

        static char Mark(BoardTileRender t)
        {
            if (t.pathState == BoardTileRender.PathState.Valid) return '+';
            if (t.pathState == BoardTileRender.PathState.P1Set || t.pathState == BoardTileRender.PathState.P2Set) return '=';
            if (t.baseState == BoardTileRender.BaseState.P1Placement || t.baseState == BoardTileRender.BaseState.P2Placement) return '*';
            return ' ';
        }

        public static string Show()
        {
            var squares = Squares();
            if (squares == null) return "";
            int width = squares.GetLength(0), length = squares.GetLength(1);
            var ships = new BoardEntityRender[width, length];
            var contested = new bool[width, length];
            var unplaced = new List<BoardEntityRender>();
            foreach (var r in Shown<BoardEntityRender>())
            {
                var p = r.boardEntity.position;
                bool drawnThere = p != null && Vector3.Distance(r.transform.position, squares[p.x, p.y].transform.position) < 0.01f;
                if (p == null) unplaced.Add(r);
                else if (drawnThere)
                {
                    contested[p.x, p.y] |= ships[p.x, p.y] != null && ships[p.x, p.y].boardEntity.owner != r.boardEntity.owner;
                    if (ships[p.x, p.y] == null || r.boardEntity.owner == Player.me) ships[p.x, p.y] = r;
                }
            }

            var sb = new StringBuilder("  board: UPPER yours, lower seen, ?? unseen; * deployment zone, + reachable, = move, ! fight\n   ");
            for (int x = 0; x < width; x++) sb.Append(x.ToString().PadLeft(3));
            for (int y = 0; y < length; y++)
            {
                sb.Append('\n').Append(y.ToString().PadLeft(3));
                for (int x = 0; x < width; x++)
                {
                    char mark = contested[x, y] ? '!' : Mark(squares[x, y]);
                    sb.Append(ships[x, y] != null ? mark + Code(ships[x, y]) : "  " + (mark == ' ' ? '.' : mark));
                }
            }
            sb.Append('\n');
            var slots = Slots();
            if (slots.Count > 0)
            {
                sb.Append("  slots:");
                for (int i = 0; i < slots.Count; i++)
                {
                    var stack = unplaced.Where(r => Mathf.Abs(r.transform.position.x - slots[i].transform.position.x) < GameRender.BOARD_SIZE_FACTOR / 2f).ToList();
                    sb.Append(' ').Append(i + 1).Append(' ').Append(stack.Count == 0 ? "empty" : Code(stack[0]) + " x" + stack.Max(r => r.quantity));
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }
}
