/*
 * Runs the ship-placement phase. Awake spawns the ship box prefab, registers each ShipKeeper with
 * the notifier and records its starting position and variant. Update turns left-mouse presses,
 * drags and releases into picking up, moving, dropping and short-click rotating of ships. TryPlace
 * maps a ship's cell template onto board cells, and ShipTakePlace and ShipReleasePlace write and
 * clear the ship references those cells hold. AutoPlace fills the board at random, largest ship
 * first. In network games a countdown auto-places on expiry and then calls FinishWork, which marks
 * the player ready and disables this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipPlacer
	:MonoBehaviour
{
	/// <summary>
	/// First BoxCollider child of the spawned ship box. It is shown while ships are not all placed
	/// and hidden once they are, or when placement finishes.
	/// </summary>
	private GameObject _boardSprite;
    
	public ShipPlaceSystemNotofier m_shipNotifier;
	public LobbySystemNotofier _lobbySystemNotifier;
	public BoardSystem m_boardSystem;
	public BattleSystemNotofier m_battleSystem;
	public GameSettingsSystem m_gameSettings;
	public Button m_finishButton;
	public Transform m_ShipStartPos;
	public TextMesh m_timer;
    public ButtonsActions ExitButton;
    
	//--------------
	ShipKeeper m_draggedShip = null;
	/// <summary>
	/// Ship last picked up; the rotate command acts on it, and the rotate button is visible only
	/// while it is set. It is reset to null by AutoPlace and when a dropped ship is sent back to
	/// the box.
	/// </summary>
	ShipKeeper m_lastUsedShip = null;
	/// <summary>
	/// Set in Start with normal Vector3.forward through Vector3.back, so dragged ships move on the
	/// plane z = -1.
	/// </summary>
	Plane m_fieldplane;
	/// <summary>
	/// Board cells the dragged ship covers plus their neighbours, filled by UpdateDraggedShip.
	/// Their highlight is reset every frame before the list is rebuilt, and the list is emptied on
	/// mouse-up.
	/// </summary>
	private List<CellKeeper> m_activeCells = new List<CellKeeper>();
	/// <summary>
	/// Result of the last placement test, read on mouse-up and by RotateShip to decide how the ship
	/// is put down.
	/// </summary>
	bool m_shipCanBePlaced;
	/// <summary>
	/// Countdown in seconds, used only in network games.
	/// </summary>
	float m_timeToStart;
	/// <summary>
	/// Each ship's spawn position and variant, used to send a dropped ship back and to block
	/// rotation while a ship still sits in the box.
	/// </summary>
	private Dictionary<ShipKeeper, ShipDefaultPosVariant> m_shipDefaultPos = new Dictionary<ShipKeeper, ShipDefaultPosVariant>();
	/// <summary>
	/// Cleared by a lost connection; this freezes the countdown and lets ExitIfDisconnected leave
	/// the scene.
	/// </summary>
	private bool _connectionOk = true;
	public GameObject m_shipBox;

	/// <summary>
	/// Time of the last left-button press; the release compares against it to detect a short click.
	/// </summary>
	private DateTime m_clickTime;

    public GameObject DisablePanel;

    public GameObject RotateButton;
	//--------------

	void Awake()
	{
		// Lets the countdown schedule FinishWork once.
		_wasCalledToStart = false;
		// Notifier and readiness flags are reset before the new ships are registered, so ships
		// from an earlier round are not counted.
		m_shipNotifier.ClearShips();
		this.m_battleSystem.EnemyReady = false;
		this.m_battleSystem.PlayerReady = false;
		
		// The box spawns at m_ShipStartPos when it is assigned, otherwise at the world origin, and
		// keeps the prefab's rotation.
		Vector3 vec = Vector3.zero;
		if(this.m_ShipStartPos != null)
		{
			vec = this.m_ShipStartPos.transform.position;
		}
		this.m_shipBox = Instantiate(m_shipNotifier.m_ShipPack.m_ShipBox, vec, m_shipNotifier.m_ShipPack.m_ShipBox.transform.rotation);

		// The order of this array comes from GetComponentsInChildren; GetShipForTutorial indexes
		// into it.
		_ships = m_shipBox.GetComponentsInChildren<ShipKeeper>();
		_boardSprite = m_shipBox.GetComponentInChildren<BoxCollider>().gameObject;

		foreach (ShipKeeper shipKeeper in _ships)
		{
			shipKeeper.m_shipNotifier = m_shipNotifier;
            m_shipNotifier.AddShip(shipKeeper);

            // Keyed by component, so the box can hold no duplicates; the entry later restores a
            // ship dropped off the board.
            m_shipDefaultPos.Add(shipKeeper, new ShipDefaultPosVariant(shipKeeper.transform.position, shipKeeper.VariantNumber));
		}
	}

	void OnDestroy()
	{
		// Removes the handlers added in Start, so the notifiers stop calling this destroyed
		// component.
		this.m_shipNotifier.OnAllShipsReady -= this.AllShipsReady;
		this.m_shipNotifier.OnShipsNotReady -= this.ShipsNotReady;
		_lobbySystemNotifier.OnConnectionLost -= OnNetConnectLost;
	}

	// Use this for initialization
	void Start()
	{
        // Shows the board sprite and hides the finish button at start, unless the mouse button is
        // already held.
        ShipsNotReady();

		m_fieldplane = new Plane(Vector3.forward, Vector3.back);
		this.m_shipNotifier.OnAllShipsReady += this.AllShipsReady;
		this.m_shipNotifier.OnShipsNotReady += this.ShipsNotReady;
		_lobbySystemNotifier.OnConnectionLost += OnNetConnectLost;
		// Local games hide the timer; Update only runs the countdown when the game is not local.
		if(this.m_gameSettings.LocalGame)
		{
			this.m_timer.gameObject.SetActive(false);
		}
		else
		{
			this.m_timeToStart = m_gameSettings.ShipPlaceTime;
		}
	}

	private ShipKeeper[] _ships;

	/// <summary>
	/// Index 9 of the spawned ships; throws IndexOutOfRangeException if the box holds fewer than
	/// ten. During the tutorial this is the only ship that can be picked.
	/// </summary>
	public ShipKeeper GetShipForTutorial()
	{
		return _ships[9];
	}

	public ShipKeeper[] GetAllShips()
	{
		return _ships;
	}

	/// <summary>
	/// Called from Update on a left-button press. The picked ship's cells are freed first, so they
	/// do not count as occupied when the ship is tested again, and the other ships are then
	/// rechecked.
	/// </summary>
	void OnMouseDown()
	{
		if(GamePause.Pause)
		{
			return;
		}
		
		ShipKeeper shipKeeper = this.GetFromMousePressed();
		if(shipKeeper != null)
		{
			MusicManager.Instance.PlaySound(SoundType.PickUpUnit);
			m_draggedShip = shipKeeper;
			ShipReleasePlace(shipKeeper);
			m_lastUsedShip = m_draggedShip;
			UpdateAllShipsExcept(m_draggedShip);
		}
	}

	/// <summary>
	/// Raycasts from the cursor on all layers and takes a ShipKeeper on the hit object or on one of
	/// its parents.
	/// </summary>
	ShipKeeper GetFromMousePressed()
	{
		RaycastHit rcHit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if(Physics.Raycast(ray, out rcHit))
		{
			ShipKeeper shipK =  rcHit.transform.gameObject.GetComponent<ShipKeeper>();
			if(shipK == null)
			{
				shipK = rcHit.transform.gameObject.GetComponentInParent<ShipKeeper>();
			}

			if(m_gameSettings.IsRuningTutorial)
			{
				if(shipK == this.GetShipForTutorial())
				{
					return shipK;
				}
				
				return null;
			}
			
			return shipK;
		}
		return null;
	}

	/// <summary>
	/// Rotates whatever ship lies under the cursor, using the same hit lookup as
	/// GetFromMousePressed.
	/// </summary>
	void UpdateShip()
	{
		RaycastHit rcHit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if(Physics.Raycast(ray, out rcHit))
        {
			ShipKeeper shipK =  rcHit.transform.gameObject.GetComponent<ShipKeeper>();
			if(shipK == null)
			{
				shipK = rcHit.transform.gameObject.GetComponentInParent<ShipKeeper>();
			}

			if(shipK != null)
			{
                RotateShip(shipK);
			}
		}
    }

    /// <summary>
    /// Advances the ship to its next variant and, if it was on the board, retests it at the same
    /// start cell. It is put down whether or not it fits; an invalid spot is marked red and plays
    /// the wrong-position sound.
    /// </summary>
    void RotateShip(ShipKeeper shipP)
    {
        this.m_boardSystem.ClearBoardWithEffect(CellKeeper.VISUAL_EFFECT.FREE);
		
		CellKeeper startCell = null;
		// The start cell counts only while that board cell still names this ship as its owner.
		// Otherwise the ship only changes variant where it stands.
		if(shipP.ship.startCell.cellKeeper != null && shipP.ship.startCell.cellKeeper.m_cell.ship == shipP.ship)
		{
			startCell = shipP.ship.startCell.cellKeeper;
		}

		ShipReleasePlace(shipP);
		
		foreach (CellKeeper cell in m_activeCells)
		{
			if(cell.m_cell.ship == null)
			{
				cell.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
			}
		}
		shipP.NextVariant();
		if(startCell != null)
		{
			this.UpdateDraggedShip(startCell, shipP);
			
			foreach (CellKeeper cell in m_activeCells)
			{
				if(cell.m_cell.ship == shipP)
				{
					cell.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
				}
			}
			
			if(!m_shipCanBePlaced)
			{
				MusicManager.Instance.PlaySound(SoundType.WrongPosition);
			}
			
			ShipTakePlace(shipP, m_shipCanBePlaced);
		}
		// With no drag in progress the ship is put down here as well, using the latest placement
		// result.
		if(m_draggedShip == null)
		{
			ShipTakePlace(shipP, m_shipCanBePlaced);
		}
		this.UpdateAllShipsExcept(m_draggedShip);
    }

	/// <summary>
	/// Retests every board ship except sk, so colliding ships turn red and freed ones turn normal
	/// after any move; passing null retests all of them. Each ship is released before TryPlace so
	/// its own cells do not block it.
	/// </summary>
	void UpdateAllShipsExcept(ShipKeeper sk)
	{
		ShipKeeper[] shipKeepers = m_shipNotifier.GetAllShips();
		foreach (ShipKeeper shipKeeper in shipKeepers)
		{
			if(shipKeeper != sk)
			{
				CellKeeper startCell = shipKeeper.ship.startCell.cellKeeper;
				if(startCell != null)
				{
					ShipReleasePlace(shipKeeper);
					// TryPlace creates the list itself when it receives null.
					List<CellKeeper> activeCells = null;
					bool placed = TryPlace(startCell, shipKeeper, ref activeCells, false);
					ShipTakePlace(shipKeeper, placed);
					if(!placed)
					{
						// A colliding ship also gets its surroundings marked, so the conflict is
						// visible around it.
						AddOnBorederAndCloseShipEffect(shipKeeper.ship, CellKeeper.VISUAL_EFFECT.NOT_ALLOWED);
					}
				}
			}
		}
	}

    /// <summary>
    /// The rotate button is shown only while a last-used ship exists.
    /// </summary>
    void UpdateButtonView()
    {
        RotateButton.SetActive(false);

		if(m_lastUsedShip != null)
		{
			RotateButton.SetActive(true);
		}
    }

	/// <summary>
	/// The countdown runs before the pause check, so it keeps ticking while paused. Release is
	/// handled before drag, so a dropped ship is not moved again in the same frame.
	/// </summary>
	void Update()
	{
		if(!m_gameSettings.LocalGame)
		{
         TimerUpdate();
		}
		
		if(GamePause.Pause)
		{
			return;
		}
		
        if (Input.GetMouseButtonDown(0))
		{
			m_clickTime = System.DateTime.Now;
			OnMouseDown();
		}
		if(Input.GetMouseButtonUp(0))
		{
			// Removes the drag highlight before the drop is resolved.
			this.m_boardSystem.ClearBoardWithEffect(CellKeeper.VISUAL_EFFECT.FREE);
			foreach (CellKeeper cell in this.m_activeCells)
			{
				if(cell.m_cell.ship == null)
				{
					cell.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
				}
			}

			if(m_draggedShip != null)
			{
				if(m_shipCanBePlaced)
				{
					ShipTakePlace(m_draggedShip);
					MusicManager.Instance.PlaySound(SoundType.PlaceUnit);
				}
				else
				{
					// Invalid but over the board: the ship stays there, marked red, and claims
					// only unowned cells.
					if(m_draggedShip.ship.startCell.cellKeeper != null)
					{
                        MusicManager.Instance.PlaySound(SoundType.WrongPlace);
						ShipTakePlace(m_draggedShip, false);
					}
					else
					{
						// Off the board: the ship returns to its spawn position and variant. Its
						// start cell and m_lastUsedShip are cleared, which hides the rotate
						// button.
						MusicManager.Instance.PlaySound(SoundType.WrongPosition);
						foreach (CellKeeper cell in this.m_activeCells)
						{
							if(cell.m_cell.ship == null)
							{
								cell.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
							}
						}
						ShipDefaultPosVariant shipDefPosVar = this.m_shipDefaultPos[m_draggedShip];
						Vector3 vec = shipDefPosVar.Pos;
						this.m_draggedShip.VariantNumber = shipDefPosVar.Variant;
						this.m_draggedShip.transform.position = vec;
						m_draggedShip.OnBoard = false;
						m_draggedShip.ship.startCell.cellKeeper = null;
						m_lastUsedShip = null;
						m_draggedShip = null;
					}
				}
                // Every drop changes which cells are occupied, so all ships are retested.
                UpdateAllShipsExcept(null);
			}

			// Rotation happens only when m_draggedShip is still set at this point, so a ship sent
			// back to the box is not rotated.
			RotateShip();

			m_draggedShip = null;
			m_activeCells.Clear();

		}
		if(m_draggedShip != null)
		{

			// Clears last frame's highlight before the placement is recomputed for the new cursor
			// position.
			foreach (CellKeeper cell in m_activeCells)
			{
				if(cell.m_cell.ship == null)
				{
					cell.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
				}
			}
			m_activeCells.Clear();
			Ray incomingRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			float projDist;
			if(m_fieldplane.Raycast(incomingRay, out projDist))
			{
				this.m_draggedShip.transform.position = incomingRay.GetPoint( projDist);
			}
			// Mask 1 << 8 (256) limits the raycast to layer 8, within 50 units.
			int layerMask = 1 << 8;
			this.m_boardSystem.ClearBoardWithEffect(CellKeeper.VISUAL_EFFECT.FREE);
			RaycastHit rcHit;

			if(Physics.Raycast(incomingRay, out rcHit, 50.0f, layerMask))
			{
				CellKeeper ck = rcHit.collider.gameObject.GetComponent<CellKeeper>();

				UpdateDraggedShip(ck, m_draggedShip);
			}
			else
			{
				// With no cell under the cursor the start cell is cleared, so releasing here sends
				// the ship back.
				m_shipCanBePlaced = false;
				this.m_draggedShip.ship.startCell.cellKeeper = null;
			}
		}
        
		UpdateButtonView();
	}
    
    void RotateShip()
    {
        // Press length in seconds; for example, 150 ms gives 0.15, which is then compared with
        // shortKlickTime.
        float pressSeconds = (float)((System.DateTime.Now - m_clickTime).TotalMilliseconds) / 1000.0f;
        if(pressSeconds < m_gameSettings.shortKlickTime && m_draggedShip != null)
        {
            RotateShipCmd();
        }

	}

	/// <summary>
	/// TryPlace refills m_activeCells with the covered cells, then each distinct neighbour is
	/// added. Free cells get ALLOWED or NOT_ALLOWED. For a cell held by another ship, that ship's
	/// surroundings get the effect instead.
	/// </summary>
	void UpdateDraggedShip(CellKeeper ck, ShipKeeper shipkeeper)
	{
		bool cantBePlaced = !TryPlace(ck, shipkeeper, ref m_activeCells);


		List<CellKeeper> borderCell = new List<CellKeeper>();
		
		for (int i = 0; i < m_activeCells.Count; i++)
		{
			Cell[] borderedCell = m_activeCells[i].m_cell.BorderCell;
			for (int j = 0; j < borderedCell.Length; j++)
			{
			
				if(borderedCell[j]!= null)
				{
					if(borderedCell[j].cellKeeper != null)
					{
						if(!borderCell.Contains(borderedCell[j].cellKeeper))
						{
							borderCell.Add(borderedCell[j].cellKeeper);
						}
					}
				}
			}
		}

		for (int i = 0; i < borderCell.Count; i++)
		{
			if(!m_activeCells.Contains(borderCell[i]))
			{
				m_activeCells.Add(borderCell[i]);
			}
		}

		CellKeeper.VISUAL_EFFECT visEffect = CellKeeper.VISUAL_EFFECT.ALLOWED;
		if(cantBePlaced)
		{
			m_shipCanBePlaced = false;
			visEffect = CellKeeper.VISUAL_EFFECT.NOT_ALLOWED;
		}
		else
		{
			m_shipCanBePlaced = true;
		}
		foreach (CellKeeper cell in m_activeCells)
		{
			if(cell.m_cell.ship == null)
			{
				cell.SetVisualEffect(visEffect);
			}
			else
			{
				AddOnBorederAndCloseShipEffect(cell.m_cell.ship, visEffect);
			}

		}
	}

	/// <summary>
	/// Claims the ship's mapped board cells. With notCollided true every covered cell is painted
	/// SHIP and claimed, even one held by another ship. With false only unowned cells are painted
	/// NOT_ALLOWED and claimed. The transform then snaps to the start cell's x and y, keeping its
	/// z, and OnBoard is set only when notCollided is true.
	/// </summary>
	public static void ShipTakePlace(ShipKeeper shipkeeper, bool notCollided = true)
	{
		Ship ship = shipkeeper.ship;
		
		foreach (var cell in ship.Cells)
		{
			if(cell != null)
			{
				if(cell.cellKeeper != null)
				{
					if(notCollided)
					{
						cell.cellKeeper.SetVisualEffect(CellKeeper.VISUAL_EFFECT.SHIP);
					}
					else
					{
						if(cell.cellKeeper.m_cell.ship == null)
						{
							cell.cellKeeper.SetVisualEffect(CellKeeper.VISUAL_EFFECT.NOT_ALLOWED);
						}
					}
					if(cell.cellKeeper.m_cell.ship == null || notCollided)
					{
						cell.cellKeeper.m_cell.ship = ship;
					}
				}
			}
		}

		if(ship.startCell.cellKeeper != null)
		{
			Vector3 vec = ship.startCell.cellKeeper.transform.position;
			vec.z = shipkeeper.transform.position.z;
			shipkeeper.transform.position = vec;
			if(notCollided)
			{
				shipkeeper.OnBoard = true;
			}
		}
	}

	/// <summary>
	/// Frees covered cells held by this ship or by no one and leaves cells of other ships alone.
	/// The template's cell mapping is kept, so the start cell can still be used for a retry.
	/// </summary>
	public static void ShipReleasePlace(ShipKeeper shipkeeper)
	{
		Ship ship = shipkeeper.ship;

		foreach (var cell in ship.Cells)
		{
			if(cell != null)
			{
				if(cell.cellKeeper != null)
				{
					if(cell.cellKeeper.m_cell.ship == null || cell.cellKeeper.m_cell.ship == ship)
					{
						cell.cellKeeper.SetVisualEffect(CellKeeper.VISUAL_EFFECT.FREE);
						cell.cellKeeper.m_cell.ship = null;
					}
				}
			}
		}
		shipkeeper.OnBoard = false;
	}

    /// <summary>
    /// A ship within 0.1 units of its spawn position counts as still in the box and is not rotated;
    /// at a distance of 0.05, for example, the method returns with no sound.
    /// </summary>
    public void RotateShipCmd()
    {
		if(m_lastUsedShip != null)
		{
			Vector3 defPos = this.m_shipDefaultPos[m_lastUsedShip].Pos;
			float distToDefPos = Vector3.Distance(m_lastUsedShip.transform.position, defPos);
			if(distToDefPos < 0.1f)
			{
				return;
			}
			else
			{
				MusicManager.Instance.PlaySound(SoundType.TurningUnit);
			}
			RotateShip(m_lastUsedShip);
			this.UpdateAllShipsExcept(m_draggedShip);
		}
    }
	
	/// <summary>
	/// The grow animation plays only when the button was hidden, so repeated ready events do not
	/// replay it.
	/// </summary>
	void AllShipsReady()
	{
		_boardSprite.SetActive(false);
        if (!m_finishButton.gameObject.activeSelf)
        {
            m_finishButton.gameObject.SetActive(true);
            m_finishButton.GetComponent<ButtonAnimation>().GrowAnimation();
        }
    }
	
	void ShipsNotReady()
	{
		// Ignored while the left button is held, so a drag in progress neither hides the finish
		// button nor shows the board sprite.
		if (Input.GetMouseButton(0))
		{
			return;
		}
		_boardSprite.SetActive(true);
		m_finishButton.gameObject.SetActive(false);
    }
    
	/// <summary>
	/// Also scheduled by name through Invoke("FinishWork") in TimerUpdate, so renaming it breaks
	/// the timeout path. Disabling the component stops Update, and with it dragging and the
	/// countdown.
	/// </summary>
	public void FinishWork()
	{
        MusicManager.Instance.PlaySound(SoundType.RoundBeggin);
        MusicManager.Instance.PlaySound(SoundType.BackgoundMusicOnPlay);
        this.m_battleSystem.PlayerMoveTimerStart(false, 0f);

		if(_boardSprite != null)
		{
			_boardSprite.SetActive(false);
		}
		this.m_battleSystem.PlayerReady = true;

        DisablePanel.SetActive(false);
        
        this.enabled = false;
	}

    /// <summary>
    /// All ships are released first so their old spots do not block new ones; the success flag of
    /// the static overload is ignored.
    /// </summary>
    public void AutoPlace()
    {
        MusicManager.Instance.PlaySound(SoundType.AutoPositioning);

		ShipKeeper[] shipKeepers = m_shipNotifier.GetAllShips();
		
		foreach (ShipKeeper shipKeeper in shipKeepers)
		{
			ShipReleasePlace(shipKeeper);
		}
		
		AutoPlace(shipKeepers, m_boardSystem.Board);
		m_lastUsedShip = null;
    }

	/// <summary>
	/// Places ships largest first; on a tie the earliest one in the list wins. Each ship gets up to
	/// 40 random start cells. Before each try Random.Range(1, 100) &gt; 50 flips its variant for 49
	/// of the 99 values. A placed ship's cells and their neighbours leave the candidate list. The
	/// method returns false at the first ship that fails, and ships placed earlier stay on the
	/// board.
	/// </summary>
	public static bool AutoPlace(ShipKeeper[] ships, Cell[] board)
	{
		List<ShipKeeper> shipLeft = new List<ShipKeeper>();
		List<Cell> cellsLeft = new List<Cell>();

		foreach (ShipKeeper ship in ships)
		{
			shipLeft.Add(ship);
		}
		
		foreach (Cell cell in board)
		{
			cellsLeft.Add(cell);
		}

		while (shipLeft.Count > 0)
		{
			ShipKeeper shipLargest = shipLeft[0];
			foreach (ShipKeeper ship in shipLeft)
			{
				if(shipLargest.ship.Cells.Count < ship.ship.Cells.Count)
				{
					shipLargest = ship;
				}
			}
			
			int counter = 40;
			bool notPlaced = true;
			// An empty candidate list ends the tries, and the placement fails.
			while (counter-- > 0 && cellsLeft.Count > 0)
			{
				if(UnityEngine.Random.Range(1, 100) > 50)
				{
					shipLargest.NextVariant();
				}
				
				// Random.Range with ints excludes the upper bound, so Count lets every candidate
				// cell be picked.
				CellKeeper tryingPlace = cellsLeft[UnityEngine.Random.Range(0, cellsLeft.Count)].cellKeeper;
				List<CellKeeper> updatedCells = new List<CellKeeper>();
				if(TryPlace(tryingPlace, shipLargest, ref updatedCells))
				{
					shipLeft.Remove(shipLargest);
					ShipTakePlace(shipLargest, true);
					foreach (CellKeeper cellKeeper in updatedCells)
					{
						RemoveUsedAndDorderCellsFromList(cellsLeft, cellKeeper.m_cell);
					}
					notPlaced = false;
					break;
				}
			}
			// if can not place
			if(notPlaced)
			{
				return false;
			}

		}
		
		return true;
	}

	/// <summary>
	/// Like AutoPlace, but it keeps up to borderedShip placements at the board edge. That count is
	/// Random.Range(0, ships.Length - 2), so 0 to 7 for ten ships. Cells with a null BorderCell
	/// entry 0, 2, 4 or 6 go into the top, right, bottom or left edge lists.
	/// </summary>
	public static bool AutoPlaceAdvanced(ShipKeeper[] ships, Cell[] board)
	{
		int borderedShip = UnityEngine.Random.Range(0, ships.Length - 2);
		List<ShipKeeper> shipLeft = new List<ShipKeeper>();
		List<Cell> cellsLeft = new List<Cell>();
		List<Cell> freeCellsLeftTop = new List<Cell>();
		List<Cell> freeCellsLeftLeft = new List<Cell>();
		List<Cell> freeCellsLeftBottom = new List<Cell>();
		List<Cell> freeCellsLeftRight = new List<Cell>();
		
		foreach (ShipKeeper ship in ships)
		{
			shipLeft.Add(ship);
		}

		foreach (Cell cell in board)
		{
			cellsLeft.Add(cell);
			if(cell.BorderCell[0] == null)
			{
				freeCellsLeftTop.Add(cell);
			}
			
			if(cell.BorderCell[2] == null)
			{
				freeCellsLeftRight.Add(cell);
			}
			
			if(cell.BorderCell[4] == null)
			{
				freeCellsLeftBottom.Add(cell);
			}
			
			if(cell.BorderCell[6] == null)
			{
				freeCellsLeftLeft.Add(cell);
			}
		}
		
		while (shipLeft.Count > 0)
		{
			ShipKeeper shipLargest = shipLeft[0];
			foreach (ShipKeeper ship in shipLeft)
			{
				if(shipLargest.ship.Cells.Count < ship.ship.Cells.Count)
				{
					shipLargest = ship;
				}
			}
			
			int counter = 40;
			bool notPlaced = true;
			while (counter-- > 0)
			{
				if(UnityEngine.Random.Range(1, 100) > 50)
				{
					shipLargest.NextVariant();
				}

				// While the count is positive, values 31 to 99 of Random.Range(0, 100), 69 in 100,
				// choose an edge try. Variant 0 uses the left and right edge lists, any other
				// variant the top and bottom ones.
				if(borderedShip > 0 && UnityEngine.Random.Range(0, 100) > 30)
				{
					List<Cell> borderedCell = new List<Cell>();
					if(shipLargest.VariantNumber == 0)
					{
						borderedCell.AddRange(freeCellsLeftRight);
						borderedCell.AddRange(freeCellsLeftLeft);
					}
					else
					{
						borderedCell.AddRange(freeCellsLeftTop);
						borderedCell.AddRange(freeCellsLeftBottom);
					}
					
					// Up to 40 edge cells are tried, but the whole batch uses only one of the
					// outer 40 tries.
					int counter2 = 40;
					while (counter2-- > 0 && borderedCell.Count > 0)
					{
						CellKeeper tryingPlace = borderedCell[UnityEngine.Random.Range(0, borderedCell.Count)].cellKeeper;
						List<CellKeeper> updatedCells2 = new List<CellKeeper>();
						if(TryPlace(tryingPlace, shipLargest, ref updatedCells2))
						{
							shipLeft.Remove(shipLargest);
							ShipTakePlace(shipLargest, true);
							borderedShip--;
							foreach (CellKeeper cellKeeper in updatedCells2)
							{
								RemoveUsedAndDorderCellsFromList(cellsLeft, cellKeeper.m_cell);
								RemoveUsedAndDorderCellsFromList(freeCellsLeftRight, cellKeeper.m_cell);
								RemoveUsedAndDorderCellsFromList(freeCellsLeftLeft, cellKeeper.m_cell);
								RemoveUsedAndDorderCellsFromList(freeCellsLeftTop, cellKeeper.m_cell);
								RemoveUsedAndDorderCellsFromList(freeCellsLeftBottom, cellKeeper.m_cell);
							}
							notPlaced = false;
							break;
						}
					}
					if(!notPlaced)
					{
						break;
					}
				}
				else if (cellsLeft.Count > 0)
				{
					CellKeeper tryingPlace = cellsLeft[UnityEngine.Random.Range(0, cellsLeft.Count)].cellKeeper;
					List<CellKeeper> updatedCells = new List<CellKeeper>();
					if(TryPlace(tryingPlace, shipLargest, ref updatedCells))
					{
						shipLeft.Remove(shipLargest);
						ShipTakePlace(shipLargest, true);
						foreach (CellKeeper cellKeeper in updatedCells)
						{
							RemoveUsedAndDorderCellsFromList(cellsLeft, cellKeeper.m_cell);
							foreach (Cell bCell in cellKeeper.m_cell.BorderCell)
							{
								if(bCell == null)
								{
									// The count also drops once for each covered cell that lacks
									// any neighbour, so ships that land at random on the edge use
									// it up too.
									borderedShip--;
									break;
								}
							}
						}
						notPlaced = false;
						break;
					}
				}
			}
			// if can not place
			if(notPlaced)
			{
				return false;
			}
			
		}
		
		return true;
	}

	/// <summary>
	/// Removes the cell and each of its neighbours from src, so later candidates keep a one-cell
	/// gap to placed ships.
	/// </summary>
	private static void RemoveUsedAndDorderCellsFromList(List<Cell> src, Cell remove)
	{
		if(src.Contains(remove))
		{
			src.Remove(remove);
		}
		foreach (Cell item in remove.BorderCell)
		{
			if(src.Contains(item))
			{
				src.Remove(item);
			}
		}
	}

	/// <summary>
	/// Paints each neighbour of the ship's cells. A neighbour held by another ship instead gets
	/// that ship's surroundings painted through AddOnBorderEffect, which goes no further.
	/// </summary>
	public static void AddOnBorederAndCloseShipEffect(Ship ship, CellKeeper.VISUAL_EFFECT effect)
	{
		if(ship == null)
		{
			return;
		}
		for (int i = 0; i < ship.Cells.Count; i++)
		{
			if(ship.Cells[i].cellKeeper != null)
			{
				for (int j = 0; j < ship.Cells[i].cellKeeper.m_cell.BorderCell.Length; j++)
				{
					Cell cell = ship.Cells[i].cellKeeper.m_cell.BorderCell[j];
					if(cell != null)
					{
						if(cell.ship != null)
						{
							AddOnBorderEffect(cell.ship, effect);
						}
						else
						{
							cell.cellKeeper.SetVisualEffect(effect);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Paints every existing neighbour of each of s's cells whatever its owner, including cells of
	/// s itself.
	/// </summary>
	public static void AddOnBorderEffect(Ship s, CellKeeper.VISUAL_EFFECT effect)
	{
		for (int i = 0; i < s.Cells.Count; i++)
		{
			for (int j = 0; j < s.Cells[i].BorderCell.Length; j++)
			{
				if(s.Cells[i].cellKeeper != null)
				{
					Cell cell = s.Cells[i].cellKeeper.m_cell.BorderCell[j];
					if(cell == null || cell.cellKeeper == null)
					{
						continue;
					}
					
					cell.cellKeeper.SetVisualEffect(effect);
				}
			}
		}
	}

	/// <summary>
	/// Flood-fills the ship's own cell template from its start cell, mapping each template cell
	/// onto the board cell in the same direction from the board cell already matched. Returns false
	/// if any part falls off the board, lands on or next to another ship, or, with
	/// checkShottedCell, on a cell whose state is not EMPTY. Side effect: every template cell's
	/// cellKeeper is overwritten, so a failed try still leaves the ship pointing at board cells.
	/// </summary>
	public static bool TryPlace(CellKeeper ck, ShipKeeper shipkeeper, ref List<CellKeeper> updatedCells, bool checkShottedCell = false)
	{
		// The same BorderCell index means the same direction in the template and on the board: the
		// template neighbour at index i maps to the board neighbour at index i of the already
		// mapped cell. Callers release the ship first, because its own old cells would otherwise
		// count as occupied.
		Ship ship = shipkeeper.ship;
		List<Cell> cellList = new List<Cell>();
		List<Cell> scannedCell = new List<Cell>();
		// Cleared first so no template cell, such as one past the board's edge, keeps a stale
		// keeper from an earlier try.
		foreach (Cell cell in ship.Cells)
			cell.cellKeeper = null;
		ship.startCell.cellKeeper = ck;
		cellList.Add(ship.startCell);
		if(updatedCells == null)
		{
			updatedCells = new List<CellKeeper>();
		}
		updatedCells.Clear();
		updatedCells.Add(ck);
		CellKeeper originCellKeeper = ck;
		bool collided = false;

		// Breadth-first walk of the template; scannedCell and cellList together keep any template
		// cell from being visited twice.
		while (cellList.Count > 0)
		{
			Cell currentCell = cellList[0];
			originCellKeeper = currentCell.cellKeeper;
			if(originCellKeeper != null)
			{
				//check all side cells {clear}
				for (int i = 0; i < currentCell.BorderCell.Length; i++)
				{
					Cell currBorderCell = currentCell.BorderCell[i];
					if(currBorderCell != null)
					{
						if(!scannedCell.Contains(currBorderCell))
						{
							if(!cellList.Contains(currBorderCell))
							{
								Cell borderedCell = originCellKeeper.m_cell.BorderCell[i];
								if(borderedCell != null)
								{
									currBorderCell.cellKeeper = borderedCell.cellKeeper;
									updatedCells.Add(borderedCell.cellKeeper);
								}
								else
								{
									// The matching board neighbour does not exist, so this part of
									// the ship would fall off the board.
									collided = true;
								}
								
							cellList.Add(currBorderCell);
							}
						}
					}
				}
			}

			cellList.Remove(currentCell);
			scannedCell.Add(currentCell);
		}
		
		// Second pass over the covered board cells: an owned cell, a non-EMPTY cell when
		// checkShottedCell is set, or a neighbour held by a ship fails the placement.
		if(!collided)
		{
			foreach (var cellKeeper in updatedCells)
			{
				if(cellKeeper.m_cell.ship != null)
				{
					collided = true;
					break;
				}

				// cell was shotted wrongly
				if(checkShottedCell)
				{
					if(cellKeeper.m_cell.state != Cell.CELL_STATE.EMPTY)
					{
						collided = true;
						break;
					}
				}

				foreach (var cell in cellKeeper.m_cell.BorderCell)
				{
					if(cell != null)
					{
						if(cell.ship != null)
						{
							if(!checkShottedCell || cellKeeper.m_cell.state == Cell.CELL_STATE.EMPTY)
							{
								collided = true;
								break;
							}
						}
					}
				}

				if(collided)
				{
					break;
				}
			}
		}
		
		return !collided;
	}

	/// <summary>
	/// Counts down only while connected. On the first tick it shows the timer's parent at full
	/// alpha. The shown value is floored, so 12.7 reads "12".
	/// </summary>
	private void TimerUpdate()
	{
		if(_connectionOk)
		{
			m_timeToStart -= Time.deltaTime;
		}
		GameObject parentGO = this.m_timer.transform.parent.gameObject;
		if(!parentGO.activeSelf)
		{
			parentGO.SetActive(true);
			Color c = this.m_timer.color;
			c.a = 1f;
			this.m_timer.color = c;
		}
		this.m_timer.text = Mathf.FloorToInt(m_timeToStart).ToString();
		// At timeout the drag is dropped. If the player is not ready, all ships are released and
		// auto-placed. On success FinishWork follows after 2 seconds and the flag stops a second
		// scheduling; on failure the next frame tries again.
		if(m_timeToStart <= 0.01)
		{
			this.m_timer.text = "0";
			this.m_draggedShip = null;
			if(!m_battleSystem.PlayerReady && !_wasCalledToStart)
			{
				ShipKeeper[] shipKeepers = m_shipNotifier.GetAllShips();
				foreach (ShipKeeper shipKeeper in shipKeepers)
				{
					ShipReleasePlace(shipKeeper);
				}
				if(AutoPlace(shipKeepers, m_boardSystem.Board))
				{
					_wasCalledToStart = true;
					Invoke("FinishWork", 2f);
				}
			}
		}
	}

	private void OnNetConnectLost()
	{
		_connectionOk = false;
	}

	/// <summary>
	/// Leaves the scene only after a connection loss has been reported.
	/// </summary>
	public void ExitIfDisconnected()
	{
		if ( !_connectionOk )
			ExitButton.LoadFirstSceme();
	}
		
	/// <summary>
	/// Set once FinishWork has been scheduled by the countdown and reset in Awake.
	/// </summary>
	bool _wasCalledToStart;

}
