using System.Collections.Generic;

/// <summary>
/// The grid a window's controls sit in for keyboard navigation. Each control covers Width columns
/// and Height rows from (PositionX, PositionY); one cell is current, and the arrow binds move it
/// to the nearest visible control in that direction. With no current cell, no control has focus.
/// </summary>
public class WindowKeyNavigationMap
{
    private class Entry
    {
        public AbstractZenmevelControl Control;
        public int PositionX;
        public int PositionY;
        public int Width;
        public int Height;

        public bool Covers( int Column, int Row )
        {
            return Column >= this.PositionX && Column < this.PositionX + this.Width && Row >= this.PositionY && Row < this.PositionY + this.Height;
        }
    }

    private readonly List<Entry> entries = new List<Entry>();
    private int currentColumn = -1;
    private int currentRow = -1;

    private WindowKeyNavigationMap()
    {
    }

    public static WindowKeyNavigationMap Create()
    {
        return new WindowKeyNavigationMap();
    }

    /// <summary>
    /// IsDefaultSelection makes the control the current one.
    /// </summary>
    public void AddControl( AbstractZenmevelControl Control, int PositionX, int PositionY, int Width, int Height, bool IsDefaultSelection = false )
    {
        Entry entry = new Entry();
        entry.Control = Control;
        entry.PositionX = PositionX;
        entry.PositionY = PositionY;
        entry.Width = Width;
        entry.Height = Height;
        this.entries.Add( entry );
        if ( IsDefaultSelection )
        {
            this.currentColumn = PositionX;
            this.currentRow = PositionY;
        }
    }

    public void SetColumnManually( int Column )
    {
        this.currentColumn = Column;
    }

    public void SetRowManually( int Row )
    {
        this.currentRow = Row;
    }

    private Entry GetCurrentEntry()
    {
        for ( int i = 0; i < this.entries.Count; i++ )
        {
            if ( this.entries[i].Covers( this.currentColumn, this.currentRow ) )
                return this.entries[i];
        }
        return null;
    }

    /// <summary>
    /// The visible control in the current cell, or null.
    /// </summary>
    public AbstractZenmevelControl GetCurrentControl()
    {
        Entry entry = this.GetCurrentEntry();
        if ( entry == null || !entry.Control.IsVisible )
            return null;
        return entry.Control;
    }

    public bool MoveLeft()
    {
        return this.Move( -1, 0 );
    }
    public bool MoveRight()
    {
        return this.Move( 1, 0 );
    }
    public bool MoveUp()
    {
        return this.Move( 0, -1 );
    }
    public bool MoveDown()
    {
        return this.Move( 0, 1 );
    }

    /// <summary>
    /// Moves to the nearest visible, enabled control that lies wholly in the direction given; with
    /// no current control, selects the top-left one. False when nothing changed.
    /// </summary>
    private bool Move( int DirectionX, int DirectionY )
    {
        Entry current = this.GetCurrentEntry();
        Entry best = null;
        int bestDistance = int.MaxValue;
        for ( int i = 0; i < this.entries.Count; i++ )
        {
            Entry entry = this.entries[i];
            if ( entry == current || !entry.Control.IsVisible || !entry.Control.IsEnabled )
                continue;
            int distance;
            if ( current == null )
                distance = entry.PositionY * 1000 + entry.PositionX;
            else
            {
                int along, across;
                if ( DirectionX < 0 )
                {
                    along = current.PositionX - ( entry.PositionX + entry.Width - 1 );
                    across = System.Math.Abs( entry.PositionY - current.PositionY );
                }
                else if ( DirectionX > 0 )
                {
                    along = entry.PositionX - ( current.PositionX + current.Width - 1 );
                    across = System.Math.Abs( entry.PositionY - current.PositionY );
                }
                else if ( DirectionY < 0 )
                {
                    along = current.PositionY - ( entry.PositionY + entry.Height - 1 );
                    across = System.Math.Abs( entry.PositionX - current.PositionX );
                }
                else
                {
                    along = entry.PositionY - ( current.PositionY + current.Height - 1 );
                    across = System.Math.Abs( entry.PositionX - current.PositionX );
                }
                if ( along <= 0 )
                    continue;
                distance = along * 1000 + across;
            }
            if ( distance < bestDistance )
            {
                bestDistance = distance;
                best = entry;
            }
        }
        if ( best == null )
            return false;
        this.currentColumn = best.PositionX;
        this.currentRow = best.PositionY;
        return true;
    }
}
