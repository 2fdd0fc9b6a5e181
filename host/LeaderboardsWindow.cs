/*
 * Builds the leaderboards window for a LeaderboardsCanvasController. It creates three tabs whose
 * clicks run the window's tab actions, cell templates under a Templates node, the reference nodes
 * for the constant and scrolling cells, and page buttons bound to PreviousPage and NextPage. Tab
 * and Cell each build one repeated piece and return it to Build.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// The leaderboards window with its tabs, cell templates and pages, in the menus and in the arena.
    /// </summary>
    internal static class LeaderboardsWindow
    {
        public static GameObject Build(Transform parent)
        {
            GameObject go = UI.Node("LeaderboardsWindow", parent, 0, 0, false);
            LeaderboardsCanvasController window = go.AddComponent<LeaderboardsCanvasController>();
            Transform t = go.transform;

            // The three tabs sit 200 apart, at -200, 0 and 200.
            window.TabWins = Tab(t, "TabWins", "WINS", window.OpenTabWins, -200);
            window.TabDefeats = Tab(t, "TabDefeats", "DEFEATS", window.OpenTabDefeats, 0);
            window.TabSimplyBJ = Tab(t, "TabSimplyBJ", "SIMPLY BJ", window.OpenTabSimplyBJ, 200);
            window.TabScrollRect = UI.Node("TabScroll", t).AddComponent<ScrollRect>();

            GameObject templates = UI.Node("Templates", t, 0, 0, false);
            // The odd and even templates of each kind have the same text children; only MyCell
            // pairs TextID with TextCell.
            window.OddHeaderInstance = Cell(templates.transform, "OddHeader", "TextHeader", "TextID");
            window.EvenHeaderInstance = Cell(templates.transform, "EvenHeader", "TextHeader", "TextID");
            window.OddCellInstance = Cell(templates.transform, "OddCell", "TextCell");
            window.EvenCellInstance = Cell(templates.transform, "EvenCell", "TextCell");
            window.MyCellInstance = Cell(templates.transform, "MyCell", "TextID", "TextCell");

            GameObject constantCells = UI.Node("ConstantCells", t, -600, 200);
            window.FirstConstantCellReference = UI.Node("FirstConstantCell", constantCells.transform);
            ((RectTransform)window.FirstConstantCellReference.transform).sizeDelta = new Vector2(150, 40);
            GameObject scrollView = UI.Node("ScrollView", constantCells.transform, 600, 0);
            // The dynamic reference sits under ScrollView/DynamicCells, at offset 600 from the
            // constant column.
            GameObject dynamicCells = UI.Node("DynamicCells", scrollView.transform);
            window.FirstDynamicCellReference = UI.Node("FirstDynamicCell", dynamicCells.transform);
            ((RectTransform)window.FirstDynamicCellReference.transform).sizeDelta = new Vector2(100, 40);

            window.RewindButton = UI.Button(t, "Button_Rewind", "<", null, window.PreviousPage, -300, -300).gameObject;
            window.ForwardButton = UI.Button(t, "Button_Forward", ">", null, window.NextPage, 300, -300).gameObject;
            return go;
        }

        static GameObject Tab(Transform parent, string name, string label, UnityAction onClick, float x)
        {
            GameObject tab = UI.Node(name, parent, x, 350);
            tab.AddComponent<Image>();
            UI.Label(tab.transform, "Text", label);
            // The click listener goes on the inner Button node, not on the tab's own Image.
            UI.Node("Button", tab.transform).AddComponent<Button>().onClick.AddListener(onClick);
            UI.Picture(tab.transform, "ButtonIcon", "UI/button_y").gameObject.AddComponent<FixButtonIconRenderer>();
            return tab;
        }

        static GameObject Cell(Transform parent, string name, params string[] texts)
        {
            GameObject cell = UI.Node(name, parent, 0, 0, false);
            ((RectTransform)cell.transform).sizeDelta = new Vector2(150, 40);
            foreach (string text in texts)
            {
                Text label = UI.Label(cell.transform, text);
                // An exact match: only a child named TextHeader gets the I2 Localize component,
                // while TextID and TextCell do not.
                if (text == "TextHeader") label.gameObject.AddComponent<Localize>();
            }
            return cell;
        }
    }
}
