using UnityEngine;

/// <summary>
/// A tic-tac-toe board. Each of its buttons is a square: pressing an empty square places the next
/// piece (X and O take turns, X first) until all pieces are on the board, pressing a filled
/// square picks its piece up. The pieces are saved with the block.
/// </summary>
public class Block_TicTacToe : Block
{
	[SerializeField]
	private InteractableButton_Networked_TicTacToe[] squares = new InteractableButton_Networked_TicTacToe[0];
	[SerializeField]
	private Mesh meshX;
	[SerializeField]
	private Mesh meshO;
	[SerializeField]
	private int maxPlacedBricks = 6;

	private bool[] isX = new bool[0];

	protected override void Awake()
	{
		base.Awake();
		isX = new bool[squares.Length];
		for (int i = 0; i < squares.Length; i++)
		{
			InteractableButton_Networked_TicTacToe square = squares[i];
			int index = i;
			square.OnButtonPressed += () => PressSquare(index);
		}
	}

	public bool IsFullOfPlacedBricks()
	{
		int placed = 0;
		foreach (InteractableButton_Networked_TicTacToe square in squares)
		{
			if (square.renderer.enabled)
			{
				placed++;
			}
		}
		return placed >= maxPlacedBricks;
	}

	public bool ShouldPlaceXNext()
	{
		int x = 0;
		int o = 0;
		for (int i = 0; i < squares.Length; i++)
		{
			if (squares[i].renderer.enabled)
			{
				if (isX[i])
				{
					x++;
				}
				else
				{
					o++;
				}
			}
		}
		return x <= o;
	}

	private void PressSquare(int index)
	{
		InteractableButton_Networked_TicTacToe square = squares[index];
		if (square.renderer.enabled)
		{
			square.renderer.enabled = false;
		}
		else if (!IsFullOfPlacedBricks())
		{
			SetSquare(index, ShouldPlaceXNext(), true);
		}
	}

	private void SetSquare(int index, bool x, bool placed)
	{
		isX[index] = x;
		squares[index].filter.sharedMesh = x ? meshX : meshO;
		squares[index].renderer.enabled = placed;
	}

	public void RestoreRGD(RGD_Block_TicTacToe rgd)
	{
		if (rgd.meshType == null || rgd.enabled == null)
		{
			return;
		}
		for (int i = 0; i < squares.Length && i < rgd.meshType.Length && i < rgd.enabled.Length; i++)
		{
			SetSquare(i, rgd.meshType[i], rgd.enabled[i]);
		}
	}

	private RGD_Block_TicTacToe GetRGD()
	{
		RGD_Block_TicTacToe rgd = new RGD_Block_TicTacToe(RGDType.Block_TicTacToe, this);
		rgd.meshType = new bool[squares.Length];
		rgd.enabled = new bool[squares.Length];
		for (int i = 0; i < squares.Length; i++)
		{
			rgd.meshType[i] = isX[i];
			rgd.enabled[i] = squares[i].renderer.enabled;
		}
		return rgd;
	}

	public override RGD Serialize_Save()
	{
		return base.Serialize_Save() != null ? GetRGD() : null;
	}

	public override RGD_Block GetBlockCreationData()
	{
		return GetRGD();
	}
}
