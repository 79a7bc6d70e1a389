/*
 * Stacks text blocks vertically, each below the previous one with a padding gap, and reports the
 * total stacked height.
 */
using System.Collections.Generic;

public class ScrollableTextfield
{
    public int padding;

    protected List<TextBlock> blocks = new List<TextBlock>();

    public void AddBlock(TextBlock block)
    {
        if (blocks.Count > 0)
        {
            int lastIndex = blocks.Count - 1;
            TextBlock lastBlock = blocks[lastIndex];
            // Y decreases downward: a last block at Y 0 with height 30 and padding 5 puts this one
            // at Y -35.
            block.SetY(lastBlock.GetY() - lastBlock.Height() - padding);
        }

        blocks.Add(block);
    }

	public int Height() 
	{
        int height = 0;

		for(int i = 0; i < blocks.Count; i++) 
		{
			height += blocks[i].Height();
            if (i < blocks.Count - 1)
            {
			    height += padding;
            }
		}

        return height;
    }

    public void Refresh()
    {
        // Keeps the first block's Y and re-stacks the rest; call it after heights or padding
        // change.
        for (int i = 1; i < blocks.Count; i++)
        {
            TextBlock prior = blocks[i - 1];
            TextBlock cur = blocks[i];
            cur.SetY(prior.GetY() - prior.Height() - padding);
        }
    }
}
