/*
 * Builds the leaderboard's two menus under the main menu manager, a players count choice followed
 * by the board, and appends them to the shared menus list before telling the manager their
 * indices. The board gets level tabs, arrows between them, a column of page buttons and a fixed
 * block of rows. LeaderboardLines reads the open board back as text from those same rows and
 * title. OpenLeaderboard walks the menus from the home menu to a chosen tab, waiting on each
 * screen with a time limit before going on.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    /// <summary>The main menu's leaderboard: the players count choice (1 or 2), then the board with a tab per level and one
    /// for infinite mode, a page of rows, and the top players / your ranking switch.</summary>
    public partial class GameHost
    {
        public const int LeaderboardRows = 10;

        partial void MakeLeaderboardMenus(MainMenuManager manager, List<MenuBase> menus)
        {
            // Both indices are taken before the two Add calls at the end, so they match the slots
            // the menus will fill: with 5 menus already listed, the count menu is 5 and the board
            // 6. Adding another menu to the list in between would shift them.
            int countIndex = menus.Count, boardIndex = menus.Count + 1;
            var count = Menu<LeaderboardPlayerCountSelection>("LeaderboardPlayersMenu", manager.transform, "leaderboard players count");
            var board = Menu<LeaderboardMenu>("LeaderboardMenu", manager.transform, "leaderboard");

            var one = Button("1 Player", count.transform, () => count.SetPlayerCount(1));
            var two = Button("2 Players", count.transform, () => count.SetPlayerCount(2));
            // Back from the count choice returns to the home menu, while Back on the board (below)
            // returns to this count menu.
            var countBack = Button("Back", count.transform, () => manager.GoToMenuWithAnimation(HomeMenuIndex));
            countBack.gameObject.Add<BackButton>();
            count.Set("leaderboardMenuIndex", boardIndex).Set("LeaderboardMenu", board).Set("mainMenuManager", manager)
                .Set("selectables", new Selectable[] { one, two, countBack }).Set("firstObjectSelected", one.gameObject);

            // The tabs: one file per level, the last one for infinite mode; a click on a tab shows its board.
            var files = Make("LevelFiles", board.transform, true).Add<LevelFiles>();
            SoundData click = Sound("leaderboard tab");
            // One tab per level scene plus one more, whose index equals LevelScenes.Length; with 3
            // scenes, tabs 0 to 3 sit at x -280, -200, -120 and -40.
            var tabs = Enumerable.Range(0, LevelScenes.Length + 1).Select(i =>
            {
                var tab = Image("File" + i, files.transform);
                At(tab, -280f + 80f * i, 200f);
                tab.gameObject.Add<LevelFile>().Set("image", tab).Set("levelIndex", i).Set("clickSound", click);
                return tab;
            }).ToArray();
            files.Set("titleText", Text("Title", files.transform)).Set("filesImages", tabs).Set("activeColor", Color.white).Set("inactiveColor", Color.grey)
                .Set("glowTransform", Image("Glow", files.transform).rectTransform).Set("panel", Make("Panel", files.transform, true));
            Arrow("LevelLeft", board.transform, UIInputDirection.left, board.PreviousLevel);
            Arrow("LevelRight", board.transform, UIInputDirection.right, board.NextLevel);

            GameObject column = Make("Buttons", board.transform, true);
            var top = Button("TopPlayers", column.transform, board.GoToFirstPage);
            var previous = Button("PreviousPage", column.transform, board.PreviousPage);
            var next = Button("NextPage", column.transform, board.NextPage);
            var back = Button("Back", column.transform, () => manager.GoToMenuWithAnimation(countIndex));
            back.gameObject.Add<BackButton>();

            Sprite neutral = Blank("RowNeutral"), first = Blank("RowFirst"), second = Blank("RowSecond"), third = Blank("RowThird");
            // Rows step 30 down from y 120, so row 0 is at 120 and row 9, the last of
            // LeaderboardRows, at -150; all rows share the same four rank sprites and colours.
            var rows = Enumerable.Range(0, LeaderboardRows).Select(i =>
            {
                var row = Make("Row" + i, board.transform, true);
                At(row.transform, 0f, 120f - 30f * i);
                var background = row.Add<Image>();
                background.color = new Color(0.2f, 0.2f, 0.2f, 1f);
                var highlight = Make("PlayerHighlight", row.transform, true);
                return row.Add<LeaderboardPageEntryUI>().Set("rankText", Text("Rank", row.transform)).Set("nameText", Text("Name", row.transform))
                    .Set("scoreText", Text("Score", row.transform)).Set("additionalText", Text("Additional", row.transform)).Set("backgroundImage", background)
                    .Set("neutralSprite", neutral).Set("firstSprite", first).Set("secondSprite", second).Set("thirdSprite", third)
                    .Set("winnersColor", Color.yellow).Set("positionColor", Color.white).Set("winnersPositionColor", Color.black).Set("playerHighlight", highlight);
            }).ToArray();
            board.Set("levelFiles", files).Set("LeaderboardPageEntryUis", rows).Set("topPlayersText", Text("TopPlayersText", top.transform))
                .Set("selectables", new Selectable[] { top, previous, next, back }).Set("firstObjectSelected", top.gameObject);
            Activate(files, column.transform);
            Activate(rows);

            menus.Add(count);
            menus.Add(board);
            // The indices are handed to the manager last, once both menus sit in the list at those
            // positions.
            manager.Set("playersCountLeaderboardMenuIndex", countIndex).Set("leaderboardMenuIndex", boardIndex);
        }

        /// <summary>The open leaderboard's title and rows as shown: "rank. name score (difficulty or level)", "*" before the
        /// player's own row.</summary>
        public string[] LeaderboardLines()
        {
            var board = Object.FindObjectOfType<LeaderboardMenu>();
            // With no board in the scene there is nothing to read: the result is an empty array,
            // without even a title.
            if (board == null) return new string[0];
            var title = ((TextMeshProUGUI)((LevelFiles)board.Get("levelFiles")).Get("titleText")).text;
            // Rows whose rank text is empty are left out; each other row reads, for example, "*3.
            // name 1200 (Hard)" when its player highlight is active, and starts with a space
            // instead of the star otherwise.
            var rows = ((LeaderboardPageEntryUI[])board.Get("LeaderboardPageEntryUis"))
                .Select(r => (r, rank: ((TextMeshProUGUI)r.Get("rankText")).text)).Where(x => !string.IsNullOrEmpty(x.rank))
                .Select(x => $"{(((GameObject)x.r.Get("playerHighlight")).activeSelf ? "*" : " ")}{x.rank}. {((TextMeshProUGUI)x.r.Get("nameText")).text} " +
                    $"{((TextMeshProUGUI)x.r.Get("scoreText")).text} ({((TextMeshProUGUI)x.r.Get("additionalText")).text})");
            // The title line comes first, with the top players button's text in parentheses and a
            // colon after it.
            return rows.Prepend($"{title} ({((TextMeshProUGUI)board.Get("topPlayersText")).text}):").ToArray();
        }

        /// <summary>From the main menu (back to it first, as leaving a level does, if another scene is shown): Leaderboard, the
        /// players count, then the board's page for the given level tab (the arrows move between tabs); true once it is shown.</summary>
        public bool OpenLeaderboard(int players, int tab = 0)
        {
            // From another scene the main menu scene is loaded and the home menu waited for up to
            // 30; any wait in this method that runs out returns false at once.
            if (!IsOpen("HomeMenu"))
            {
                MainManager.instance.LoadMainMenuScene();
                if (!RunUntil(() => IsOpen("HomeMenu"), 30f)) return false;
            }
            Choose("Leaderboard");
            if (!RunUntil(() => IsOpen("LeaderboardPlayersMenu"), 10f)) return false;
            // Any players value other than 2 picks the one player board.
            Choose(players == 2 ? "2 Players" : "1 Player");
            if (!RunUntil(() => IsOpen("LeaderboardMenu"), 10f)) return false;
            var board = (LeaderboardMenu)OpenMenu("LeaderboardMenu");
            // Each step first waits until the board's display coroutine field is null, then
            // presses right; that wait's result is not checked, so a timeout still leads to the
            // press. A tab of 0 or less presses nothing, and only the final wait decides the
            // return value.
            for (int i = 0; i < tab; i++) { RunUntil(() => board.Get("displayLeaderboardPageCoroutine") == null, 10f); Press("Right Arrow"); }
            return RunUntil(() => board.Get("displayLeaderboardPageCoroutine") == null, 10f);
        }
    }
}
