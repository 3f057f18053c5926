using Engine;
using Utilities;
using App.Widgets;

namespace App.Menus
{
    /// <summary>
    /// The list widget of the windows (chat lines, player lists, rankings): a GridControl table
    /// made by ButtonContainer.A/AddList, with the option types its callers name.
    /// </summary>
    public class ChatSource : GridControl
    {
        /// <summary>
        /// Row sizing: FixedRows and CJg fit a number of rows, Pixels gives the row height, Fill
        /// shares the height among the rows; Top, Centre, Middle and Bottom place a short table.
        /// </summary>
        public enum ButtonAnchor
        {
            Scroll,
            Fill,
            FixedRows,
            Pixels,
            CJg,
            Top,
            Centre,
            Middle,
            Bottom,
        }

        public class RowOptions
        {
            public bool CJJ;
            public bool CJj;
            public bool CJK;
            public bool CJk;
        }

        public class ColumnOptions
        {
            public bool CJo;
            public bool CJQ;
        }

        /// <summary>
        /// The column last pressed in the title row (CJZ) and whether it was pressed twice in a
        /// row to reverse the order (CJz).
        /// </summary>
        public class RankingTableState
        {
            public int CJZ;
            public sbyte CJz;
        }

        public delegate void CellDrawer(ChatSource list, int row, int column, LocalizedText text, Dimension area, ColourRGBA? colour, object data);

        public ChatSource(WindowManager host, string name, ButtonContainer container, string texture, float x, float y, float width, float height) : base(host, name, container, texture, x, y, width, height)
        {
        }
    }
}
