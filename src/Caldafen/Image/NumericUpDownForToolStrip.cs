/*
 * Wraps a NumericUpDown in a ToolStripControlHost so it can be placed on a tool strip or status
 * strip. The add and insert methods apply the same setup before placing the host into the strip's
 * item collection: right-aligned text, AutoSize off and a fixed default width. Each overload that
 * takes a ToolTip first calls the matching base method, then attaches the caption.
 */
using System;






using System.Windows.Forms;

using System.Windows.Forms.Design;



namespace Caldafen.Image;



/// <summary>ツールストリップに追加できる、数値入力コントロールの実装です。</summary>
[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
public class NumericUpDownForToolStrip
    :ToolStripControlHost
{
    /// <summary>このコントロールの既定の幅です。</summary>
    const int defaultWidth = 75;
    

    
    /// <summary>NumericUpDownForToolStrip の新しいインスタンスを初期化します。</summary>
    public NumericUpDownForToolStrip()
        :base(new NumericUpDown())
    {

    }

    /// <summary>数値入力コントロールを取得します。</summary>
    public NumericUpDown NumericControl => (NumericUpDown)this.Control;

    /// <summary>このコントロールを、指定したツールストリップに追加します。</summary>
    /// <param name="toolStrip">追加先のツールストリップ。</param>
    public void AddToToolStrip(in ToolStrip toolStrip)
    {
        NumericControl.TextAlign = HorizontalAlignment.Right;
        // AutoSize must be off first, or the host would size itself and ignore the fixed width set
        // next.
        this.AutoSize = false;
        this.Width = defaultWidth;

        // The host itself is added as the item, so the NumericUpDown is shown through it.
        toolStrip.Items.Add(this);
    }



    /// <summary>このコントロールを、指定したツールストリップに追加します。</summary>
    /// <param name="toolStrip">追加先のツールストリップ。</param>
    /// <param name="toolTip">このコントロールの挙動を示すツールチップ。</param>
    /// <param name="caption">ツールチップの説明中身。</param>
    public void AddToToolStrip(in ToolStrip toolStrip, in ToolTip toolTip, in string caption)
    {
        AddToToolStrip(toolStrip);

        // The tooltip is bound to the inner NumericUpDown, because a ToolTip works with Controls,
        // not ToolStripItems.
        toolTip.SetToolTip(NumericControl, caption);
    }

    /// <summary>このコントロールを、指定した位置に追加します。指定した場所はツールストリップです。</summary>
    /// <param name="prevItem">先行するアイテム。</param>
    /// <param name="toolStrip">追加先のツールストリップ。</param>
    public void InsertToToolStrip(in ToolStripItem prevItem, in ToolStrip toolStrip)
    {
        // IndexOf gives -1 when prevItem is not in this strip, so the control then goes to the
        // front at index 0. Otherwise it lands just after prevItem.
        int index = toolStrip.Items.IndexOf(prevItem) + 1;

        NumericControl.TextAlign = HorizontalAlignment.Right;
        this.AutoSize = false;
        this.Width = defaultWidth;

        toolStrip.Items.Insert(index, this);
    }

    /// <summary>このコントロールを、指定した位置に追加します。指定した場所はツールストリップです。</summary>
    /// <param name="prevItem">先行するアイテム。</param>
    /// <param name="toolStrip">追加先のツールストリップ。</param>
    /// <param name="toolTip">このコントロールの挙動を示すツールチップ。</param>
    /// <param name="caption">ツールチップの説明中身。</param>
    public void InsertToToolStrip(in ToolStripItem prevItem, in ToolStrip toolStrip, in ToolTip toolTip, in string caption)
    {
        InsertToToolStrip(prevItem, toolStrip);

        toolTip.SetToolTip(NumericControl, caption);
    }
}
