// The stand-in player's board: `tile X Y` and `slot N` point the mouse at a board square or an
// unplaced ship and click, and `show` draws the board as the local player sees it.
namespace PlayerStandIn
{
    static class Board
    {
        public static void ClickTile(int x, int y) { throw new System.ArgumentException("No board"); }
        public static void ClickSlot(int n) { throw new System.ArgumentException("No board"); }
        public static string Show() { return ""; }
    }
}
