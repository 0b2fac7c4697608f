/*
 * Level-editor eraser tool: a click destroys the game object of every bubble the board lists at
 * the clicked grid position and then has the board remove those cells, while hover enter and exit
 * defer to the base tool and hover stay does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor
{
	public class RemoveBubblePaintablePac : RemoveBubblePaintable
	{
		public RemoveBubblePaintablePac() : base()
		{
		}

		public override void OnClick(LevelEditor levelEditor, GridPosition gridPosition)
		{
			List<IBubble> cells = levelEditor.board.GetCells(gridPosition);
			bool wasBubble = false;

			foreach (IBubble bubble in cells)
			{
				Destroy(bubble.gameObject);
			}

			if (!wasBubble)
			{
				levelEditor.board.RemoveCells(gridPosition);
			}
		}

		public override void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition)
		{
			base.OnHoverEnter(levelEditor, gridPosition);
		}

		public override void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition)
		{
		}

		public override void OnHoverExit(LevelEditor levelEditor)
		{
			base.OnHoverExit(levelEditor);
		}
	}
}
