/*
 * Runs a bubble board level editor inside a scene. Awake builds the board and grid drawer, creates
 * the one level data object and wires buttons, input fields, paint tools and level data events
 * through Bind. Start applies default settings and reopens the level remembered in PlayerPrefs.
 * Each frame, Update maps the mouse to a grid cell and passes clicks and hover to the two active
 * paint tools, which are picked by left and right clicks on palette items. Save walks the board
 * into the level data and hands it to a virtual writer; Load reads data from a Resources folder
 * and rebuilds the board bubble by bubble. Subclasses change the data type by overriding
 * InitializeLevelData, SaveLevelDataToFile, LoadLevelDataFromFile and resourcesLoadPath.
 */
using Spin.DataAccess;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter.LevelEditor{

	public class LevelEditor : MonoBehaviour {

		public Board board { get; set; }
		public BoardGridDrawer boardGridDrawer { get; set; }

		/// <summary>
		/// Written without a leading dot. Save, SaveAs and the file panels add it to names.
		/// </summary>
		protected const string fileExt = "txt";
		/// <summary>
		/// Relative to Application.dataPath. Save puts it in front of the file name, and Load
		/// treats any path that does not contain this string as an outside level.
		/// </summary>
		public string levelDataDirectoryPath = "/ExampleProject/DynamicAssets/Resources/ExampleProjectLevelData/";
		/// <summary>
		/// Load looks up each saved bubbleType here to get the prefab it instantiates.
		/// </summary>
		public BubbleDatabase bubbleDatabase;
		public LevelEditorIconDatabase iconDatabase;

		/// <summary>
		/// Awake instantiates this once and places it at local zero under boardPlacement, and does
		/// the same with the grid drawer prefab.
		/// </summary>
		[SerializeField]
		private Board boardPrefab;
		[SerializeField]
		private Transform boardPlacement;
		[SerializeField]
		private BoardGridDrawer boardGridDrawerPrefab;

		[SerializeField]
		protected Camera m_backgroundCamera;
		public Camera backgroundCamera {
			get { return m_backgroundCamera; }
		}

		/// <summary>
		/// LoadEvent fires only after a successful load of a file inside levelDataDirectoryPath.
		/// SaveEvent fires at the end of every Save(string).
		/// </summary>
		public event Action LoadEvent;
		public event Action SaveEvent;
		public event Action<IPaintable> ActivePaint1Changed;
		public event Action<IPaintable> ActivePaint2Changed;

		protected string m_fileNameWithoutExt;
		public string fileNameWithoutExt {
			get { return m_fileNameWithoutExt; }
			// Setting the name also sets levelIndex from the text after the first underscore, read
			// as a one-based number. For example, "level_7" splits into [level, 7], so index is 7
			// and levelIndex is 6. A name with no underscore, or an empty name, keeps index 1 and
			// gives levelIndex 0. Text that does not parse, as in "level_b", makes TryParse write
			// 0, so levelIndex becomes -1.
			protected set {
				m_fileNameWithoutExt = value;

				string[] splits = m_fileNameWithoutExt.Split(new char[] { '_' });
				int index = 1;
				if (splits.Length >= 2)		int.TryParse(splits[1], out index);

				levelIndex = index - 1;
			}
		}
		/// <summary>
		/// Zero-based, and set only through the fileNameWithoutExt setter.
		/// </summary>
		public int levelIndex { get; private set; }


		public Button saveButton;
		public Button saveAsButton;
		public Button loadButton;
		public Button newButton;
		public Button clearButton;
		public Button topButton;
		public Button bottomButton;
		public Button randomizeButton;
		public Button redrawButton;
		public Button trimButton;
		public Button playButton;

		public InkSlots inkSlots;


		// editor ui
		public Text versionLabel;
		public Text levelName;

		[Space(5)]
		[Header("Level Setting UI Controls")]
		public InputField blueWeightInputField;
		public InputField greenWeightInputField;
		public InputField redWeightInputField;
		public InputField yellowWeightInputField;
		public InputField purpleWeightInputField;
		public InputField tealWeightInputField;

		public StartingBubbleButton startingBubble1Button;
		public StartingBubbleButton startingBubble2Button;
		public StartingBubbleButton startingBubble3Button;
		public BubbleCounter bubbleCounterUI;

		public InputField starScore1InputField;
		public InputField starScore2InputField;
		public InputField starScore3InputField;


		/// <summary>
		/// Maps each color to its weight entry in the level data; Awake fills it. A duplicate color
		/// in colorWeights makes Awake's Add throw. A color missing from it makes that color's
		/// weight input handler throw KeyNotFoundException.
		/// </summary>
		private Dictionary<BubbleColorMask, ColorWeightPair> colorWeightPair;
		/// <summary>
		/// Created once in Awake and never replaced. Load copies values into it field by field, so
		/// the handlers Bind hooked onto it stay attached.
		/// </summary>
		private ILevelData levelData;

		// painting
		private IPaintable m_activePaint1;
		/// <summary>
		/// The left tool as it stood at the end of the last Update. Update uses it to send a hover
		/// exit to a tool that was swapped out while hovering.
		/// </summary>
		public IPaintable previousActivePaint1 { get; private set; }
		public IPaintable activePaint1 {
			get { return m_activePaint1; }
			// ActivePaint1Changed is raised only when the reference changes, so assigning the same
			// tool again raises nothing.
			set {
				var prevPaint = m_activePaint1;
				m_activePaint1 = value;
				if (prevPaint != m_activePaint1 && ActivePaint1Changed != null)
					ActivePaint1Changed(m_activePaint1);
			}
		}
		private IPaintable m_activePaint2;
		/// <summary>
		/// The right mouse button tool. Update only sends it clicks, never hover calls.
		/// </summary>
		public IPaintable activePaint2 {
			get { return m_activePaint2; }
			set {
				var prevPaint = m_activePaint2;
				m_activePaint2 = value;
				if (prevPaint != m_activePaint2 && ActivePaint2Changed != null)
					ActivePaint2Changed(m_activePaint2);
			}
		}

		// obstacle tabs

		[Space(5)]
		[Header("for tabs and sub-panels")]
		public Toggle obstaclesPanelTab;
		public Toggle randomsPanelTab;
		public Toggle tuningPanelTab;
		public RectTransform obstaclesPanel;
		public RectTransform randomsPanel;
		public RectTransform tuningPanel;

		private BasePaintable[] m_paintables;
		public BasePaintable[] paintables {
			get {
				// Filled on first access if Awake has not filled it yet.
				if (m_paintables == null) CachePaintables();
				return m_paintables;
			}
		}

        private RandomBubblePaintable[] m_randomPaintables;
        public RandomBubblePaintable[] randomPaintables
        {
            get
            {
                if (m_randomPaintables == null)
                {
                    CacheRandomPaintables();
                }
                return m_randomPaintables;
            }
        }

        /// <summary>
        /// Finds the first GameObject that has a RandomBubblePaintable, then collects every
        /// RandomBubblePaintable among the children of that object's parent, in hierarchy order.
        /// Awake pairs this array by index with the level data's color randomizers.
        /// </summary>
        private void CacheRandomPaintables()
        {

            // note : find just one of them because all Randomizable paintables have same parent in the scene
            var go = FindObjectsOfType<GameObject>();
            var list = new List<RandomBubblePaintable>();
            RandomBubblePaintable first = null;
            foreach (var g in go)
            {
                var p = g.GetComponent<RandomBubblePaintable>();
                if (p != null)
                {
                    first = p;
                    break;

                }
            }

            if (!first)
            {
                Debug.LogError("Can't find RandomBubblePaintable");
            }
            foreach (Transform t in first.transform.parent)
            {
                var p = t.GetComponent<RandomBubblePaintable>();
                if (p != null)
                {
                    list.Add(p);
                }
            }

            m_randomPaintables = list.ToArray();
        }

        /// <summary>
        /// Scans every active GameObject in the scene and takes at most one BasePaintable from
        /// each.
        /// </summary>
        private void CachePaintables()
        {
			var go = FindObjectsOfType<GameObject>();
			var list = new List<BasePaintable>();
			foreach (var g in go) {
				var p = g.GetComponent<BasePaintable>();
				if (p != null)
					list.Add(p);
			}

			m_paintables = list.ToArray();
		}
		
		private string m_lastLoadedLevel;
		/// <summary>
		/// The name of the last level loaded or saved, kept in PlayerPrefs under lastLoadedLevelKey
		/// so Start can reopen it in a later session. While the cached value is null or empty, each
		/// get reads PlayerPrefs again.
		/// </summary>
		protected string lastLoadedLevel {
			get {
				if (String.IsNullOrEmpty(m_lastLoadedLevel))
					m_lastLoadedLevel = PlayerPrefs.GetString("lastLoadedLevelKey", null);
				return m_lastLoadedLevel;
			}
			set {
				m_lastLoadedLevel = value;
				PlayerPrefs.SetString("lastLoadedLevelKey", m_lastLoadedLevel);
			}
		}



        /// <summary>
        /// Rebuilds the level data's bubble list from the board and writes it through
        /// SaveLevelDataToFile. It then records the name, updates lastLoadedLevel and raises
        /// SaveEvent. It returns true on every path that does not throw.
        /// </summary>
        public virtual bool Save(string fileName){
			var savePath = Application.dataPath + levelDataDirectoryPath + fileName;

			// Any file already at the target path is deleted before the write.
			if (File.Exists (savePath))
				File.Delete (savePath);
			
			// Counts only the occupied span. For example, first occupied row 2 and last occupied
			// row 9 give 9 - 2 + 1 = 8.
			levelData.rowCount = board.lastOccupiedRow - board.firstOccupiedRow + 1;
			
			levelData.bubbles = new List<BubbleTypeBubbleDataPair> ();
			// Columns form the outer loop and rows the inner one, so bubbles are stored column by
			// column. Each non-null entry in a cell is saved as its type plus its own save string.
			for (var col = 0; col < board.colCount; col++) {
				for (var row = 0; row < board.rowCount; row++) {

					var cell = board.GetCells(col, row);
					foreach(var bubble in cell){
						if (bubble != null) {
                            var data = new BubbleTypeBubbleDataPair();
                            data.bubbleType = bubble.bubbleType;
							data.bubbleData = bubble.ToSaveString();
							levelData.bubbles.Add(data);
						}
					}

				}
			}

			// Drops the extension, so "level_3.txt" becomes "level_3". Through the setter this
			// also sets levelIndex to 2.
			fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
			SaveLevelDataToFile(fileName);



			lastLoadedLevel = fileNameWithoutExt;
			
			RaiseSaveEvent();
			return true;
		}

		#region PlaceholderLevelData
		/// <summary>
		/// Default writer for the placeholder type. GetLevelData returns null here if the stored
		/// data is of another type.
		/// </summary>
		protected virtual void SaveLevelDataToFile(string fileName){
			var l = GetLevelData<PlaceholderLevelData> ();
			LocalLevelLoader.Save<PlaceholderLevelData> (fileName, l, levelDataDirectoryPath, false);
		}
		
		/// <summary>
		/// The read counterpart of SaveLevelDataToFile. It receives the name without extension and
		/// a folder relative to Resources.
		/// </summary>
		protected virtual ILevelData LoadLevelDataFromFile(string fileNameWithoutExt, string resourcesLoadPath){

			return LocalLevelLoader.LoadFromResources<PlaceholderLevelData> (fileNameWithoutExt, resourcesLoadPath);
		}
		protected virtual string resourcesLoadPath{
			get {
				return "PlaceholderLevelData/";
			}
		}
		#endregion
		
		/// <summary>
		/// Splits a full path into a folder below Resources and a file name. For example,
		/// ".../Resources/Levels/level_2.txt" gives folder "Levels/" and name "level_2". A path
		/// without "Resources/" is ignored, and so is data that fails to load.
		/// </summary>
		public void Load(string filePath){
			// A path outside levelDataDirectoryPath is imported. The editor resets through New and
			// loads the bubbles and settings, but keeps the empty name, leaves lastLoadedLevel as
			// it was and raises no LoadEvent, so a later Save goes through SaveAs.
			var isExtLevel = !filePath.Contains (levelDataDirectoryPath);
			
			var fileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);
			var resourceDirName = "Resources/";
			
			var dirPos = filePath.IndexOf (resourceDirName);
			if (dirPos < 0)		return;
			
			var pos = dirPos + resourceDirName.Length;
			var pos2 = filePath.IndexOf (fileNameWithoutExt);
			
			var resoucesLoadDir = filePath.Substring (pos, pos2 - pos);
			
			var levelData = LoadLevelDataFromFile(fileNameWithoutExt, resoucesLoadDir);
			if (levelData == null)	return;
			
			if (isExtLevel) {
				New ();
				Load (levelData);
			} else {
				if (Load (levelData)) {
					this.fileNameWithoutExt = fileNameWithoutExt;
					lastLoadedLevel = fileNameWithoutExt;
					levelName.text = fileNameWithoutExt;
					
					if(LoadEvent != null)
						LoadEvent();
				}
			}
		}

		/// <summary>
		/// Copies settings into the editor's own level data. For each array, only the shorter of
		/// the two lengths is copied, so the editor's array sizes never change, and arrays that are
		/// null in the source are skipped. It then destroys every bubble on the board and rebuilds
		/// the board from the data's bubble list. It returns false only for null data.
		/// </summary>
		public virtual bool Load(ILevelData levelData){
			if (levelData == null) {
				Debug.LogWarning ("Cannot read level data.");
				return false;
			}

			this.levelData.bubbleCount = levelData.bubbleCount;
			this.levelData.starScore1 = levelData.starScore1;
			this.levelData.starScore2 = levelData.starScore2;
			this.levelData.starScore3 = levelData.starScore3;

			if (levelData.startingBubbles != null) {
				for (int i = 0; i < this.levelData.startingBubbles.Count && i < levelData.startingBubbles.Count; i++) {
					this.levelData.startingBubbles [i] = levelData.startingBubbles [i];
				}
			}

			if (levelData.colorWeights != null) {
				for (int i = 0; i < this.levelData.colorWeights.Length && i < levelData.colorWeights.Length; i++) {
					this.levelData.colorWeights [i].color = levelData.colorWeights [i].color;
					this.levelData.colorWeights [i].weight = levelData.colorWeights [i].weight;
				}
			}

			// Maps each copied randomType to the editor's own randomizer entry, so loaded bubbles
			// link to those entries. Two loaded randomizers with the same randomType make Add
			// throw ArgumentException.
			var randomTypeColroRandomizerDic = new Dictionary<RandomType, ColorRandomizer> ();

			if (levelData.colorRandomizers != null) {
				for (int i = 0; i < this.levelData.colorRandomizers.Length && i < levelData.colorRandomizers.Length; i++) {
					this.levelData.colorRandomizers [i].randomType = levelData.colorRandomizers [i].randomType;
					this.levelData.colorRandomizers [i].randomMethod = levelData.colorRandomizers [i].randomMethod;
					this.levelData.colorRandomizers [i].blueRandomWeight = levelData.colorRandomizers [i].blueRandomWeight;
					this.levelData.colorRandomizers [i].redRandomWeight = levelData.colorRandomizers [i].redRandomWeight;
					this.levelData.colorRandomizers [i].greenRandomWeight = levelData.colorRandomizers [i].greenRandomWeight;
					this.levelData.colorRandomizers [i].yellowRandomWeight = levelData.colorRandomizers [i].yellowRandomWeight;
					this.levelData.colorRandomizers [i].pinkRandomWeight = levelData.colorRandomizers [i].pinkRandomWeight;
					this.levelData.colorRandomizers [i].purpleRandomWeight = levelData.colorRandomizers [i].purpleRandomWeight;

					randomTypeColroRandomizerDic.Add (this.levelData.colorRandomizers [i].randomType, this.levelData.colorRandomizers [i]);
				}
			}


			// The cell collection is taken before Clear so the bubble objects can still be
			// destroyed afterwards. The board is then cut to one row of its current width before
			// bubbles go back to their saved col, row and layer.
			var cells = board.cells;
			board.Clear ();
			foreach (var c in cells)
				Destroy (c.gameObject);

			board.Resize (board.colCount, 1);
			
			foreach (var data in levelData.bubbles) {

				var bubbleType = data.bubbleType;
				var bubblePrefab = bubbleDatabase.GetBubblePrefab (bubbleType);
				// An unknown bubbleType falls back to type 0's prefab and is stored as type 0, so
				// the next save writes 0.
				if (bubblePrefab == null) {
					bubbleType = 0;
					bubblePrefab = bubbleDatabase.GetBubblePrefab (bubbleType);
				}

				var bubbleGO = Instantiate (bubblePrefab);
				var bubble = bubbleGO.GetComponent<IBubble> ();
				bubble.board = board;
				bubble.bubbleType = bubbleType;
				bubble.Load (data.bubbleData);

				var cBubble = bubble as ColoredBubble;
				if (cBubble != null) {
					// A randomizable bubble whose randomType has no loaded randomizer becomes
					// non-randomizable. Otherwise it gets that randomizer and is normalized.
					if (cBubble.isRandomizable && !randomTypeColroRandomizerDic.ContainsKey (cBubble.randomType))
						cBubble.isRandomizable = false;

					if (cBubble.isRandomizable && randomTypeColroRandomizerDic.ContainsKey (cBubble.randomType)) {
						cBubble.colorRandomizer = randomTypeColroRandomizerDic [cBubble.randomType];
						cBubble.Normalize ();
					}
				}
				
				board.SetCell (bubble.col, bubble.row, bubble, bubble.layer);
			}
			return true;
			
		}

		/// <summary>
		/// Resets settings but leaves the board alone. Every color weight becomes 1 and the three
		/// starting bubbles become none, which needs at least three startingBubbles slots. Each
		/// randomizer gets RandomMethod.each, with blue, red, green and yellow at 1 and pink and
		/// purple at 0. Star scores become 1000, 2000 and 3000, and the bubble count 30.
		/// </summary>
		protected virtual void SetDefaultLevelSettings(){
			foreach (var cWeightPair in this.levelData.colorWeights) {
				cWeightPair.weight = 1;
			}
			for (int i = 0; i < 3; i++) {
				this.levelData.startingBubbles [i] = BubbleColorMask.none;
			}
			for (int i = 0; i < this.levelData.colorRandomizers.Length; i++) {
				this.levelData.colorRandomizers [i].randomMethod = RandomMethod.each;
				this.levelData.colorRandomizers [i].blueRandomWeight = 1;
				this.levelData.colorRandomizers [i].redRandomWeight = 1;
				this.levelData.colorRandomizers [i].greenRandomWeight = 1;
				this.levelData.colorRandomizers [i].yellowRandomWeight = 1;
				this.levelData.colorRandomizers [i].pinkRandomWeight = 0;
				this.levelData.colorRandomizers [i].purpleRandomWeight = 0;
			}

			this.levelData.starScore1 = 1000; 
			this.levelData.starScore2 = 2000;
			this.levelData.starScore3 = 3000;

			this.levelData.bubbleCount = 30;

		}

		/// <summary>
		/// Passes the level name, the Resources folder and this scene's name to BaseGameInitializer
		/// with isTesting set, then plays the Gameplay scene.
		/// </summary>
		protected virtual void TestLevel(string fileNameWithoutExt){
			BaseGameInitializer.SetLevelConfiguration ("isTesting", true);
			BaseGameInitializer.SetLevelConfiguration ("levelFileName", fileNameWithoutExt);
			BaseGameInitializer.SetLevelConfiguration ("resourcesLoadPath", resourcesLoadPath);
			BaseGameInitializer.SetLevelConfiguration ("levelEditorScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name);
			
			BaseGameInitializer.PlayLevel ("Gameplay");
		}

		/// <summary>
		/// The order matters. Paintables are cached before Bind subscribes to them, the level data
		/// exists before the random paintables get their randomizers and before Bind hooks its
		/// events, and the board exists before the grid drawer receives it.
		/// </summary>
		virtual public void Awake () {

			CachePaintables ();
            CacheRandomPaintables();

			levelData = InitializeLevelData();

			board = Instantiate (boardPrefab);
			board.transform.parent = boardPlacement;
			board.transform.localPosition = Vector3.zero;

			board.Init ();	

			boardGridDrawer = Instantiate (boardGridDrawerPrefab);
			boardGridDrawer.transform.parent = boardPlacement;
			boardGridDrawer.transform.localPosition = Vector3.zero;

			boardGridDrawer.board = board;
			boardGridDrawer.Init ();

			// Random paintables and randomizers pair by index; extra entries on either side stay
			// unpaired.
			for(int i=0; i<levelData.colorRandomizers.Length && i < randomPaintables.Length; i++){
                randomPaintables[i].Init(levelData.colorRandomizers[i]);
			}

			versionLabel.text = levelData.version;

			Bind ();

			colorWeightPair = new Dictionary<BubbleColorMask, ColorWeightPair> ();
			foreach (var weightData in levelData.colorWeights) {
				colorWeightPair.Add (weightData.color, weightData);
			}
		}

		/// <summary>
		/// Defaults are applied before the load, so any array a loaded file leaves null keeps its
		/// default. The path has no extension; Load only needs "Resources/" in it, which the
		/// default levelDataDirectoryPath contains.
		/// </summary>
		virtual protected void Start () {
			SetDefaultLevelSettings ();

			if (!String.IsNullOrEmpty (lastLoadedLevel)) {
				Load (levelDataDirectoryPath + lastLoadedLevel);
			}

			// The toggle listeners fire only on changes, so each panel is matched here to its
			// tab's current state.
			Bottom();
			OnObstacleTabValueChanged (obstaclesPanelTab.isOn);
			OnRandomsTabValueChanged (randomsPanelTab.isOn);
			OnTuningTabValueChanged (tuningPanelTab.isOn);
		}

		protected virtual ILevelData InitializeLevelData(){
			return new PlaceholderLevelData();
		}

		/// <summary>
		/// Uses an `as` cast, so it returns null instead of throwing when the stored data is not a
		/// T.
		/// </summary>
		protected T GetLevelData<T>() where T : class, ILevelData{
			return levelData as T;
		}
		
		protected void RaiseSaveEvent(){
			// The saved name is shown in the label before listeners are notified.
			levelName.text = fileNameWithoutExt;
			
			if(SaveEvent != null)
				SaveEvent();
		}
		
		/// <summary>
		/// Every subscription here has a matching removal in Unbind, which OnDestroy calls; any new
		/// handler needs its counterpart there.
		/// </summary>
		protected virtual void Bind(){
			saveButton.onClick.AddListener (OnSaveButtonClicked);
			saveAsButton.onClick.AddListener (OnSaveAsButtonClicked);
			loadButton.onClick.AddListener (OnLoadButtonClicked);
			newButton.onClick.AddListener (OnNewButtonClicked);
			clearButton.onClick.AddListener (OnClearButtonClicked);
			topButton.onClick.AddListener (OnTopButtonClicked);
			bottomButton.onClick.AddListener (OnBottomButtonClicked);
			randomizeButton.onClick.AddListener (OnRandomizeButtonClicked);
			redrawButton.onClick.AddListener (OnRedrawButtonClicked);
			trimButton.onClick.AddListener (OnTrimButtonClicked);
			playButton.onClick.AddListener (OnPlayButtonClicked);

			foreach (var paintable in paintables) {
				paintable.LeftClickEvent += OnBasePaintableLeftClick;
				paintable.RightClickEvent += OnBasePaintableRightClick;
			}

			blueWeightInputField.onEndEdit.AddListener (OnBlueWeightInputWeightEditEnd);
			greenWeightInputField.onEndEdit.AddListener (OnGreenWeightInputWeightEditEnd);
			redWeightInputField.onEndEdit.AddListener (OnRedWeightInputWeightEditEnd);
			yellowWeightInputField.onEndEdit.AddListener (OnYellowWeightInputWeightEditEnd);
			// purpleWeightInputField edits the pink weight and tealWeightInputField the purple
			// weight. The weight-changed handlers write back to these same two fields.
			purpleWeightInputField.onEndEdit.AddListener (OnPinkWeightInputWeightEditEnd);
			tealWeightInputField.onEndEdit.AddListener (OnPurpleWeightInputWeightEditEnd);

			starScore1InputField.onEndEdit.AddListener (OnStarScore1InputWeightEditEnd);
			starScore2InputField.onEndEdit.AddListener (OnStarScore2InputWeightEditEnd);
			starScore3InputField.onEndEdit.AddListener (OnStarScore3InputWeightEditEnd);

			startingBubble1Button.ColorChangedEvent += OnStartingBubble1ButtonChanged;
			startingBubble2Button.ColorChangedEvent += OnStartingBubble2ButtonChanged;
			startingBubble3Button.ColorChangedEvent += OnStartingBubble3ButtonChanged;
			bubbleCounterUI.ValueChanged += OnBubbleCounterGUIChanged;

			// Weights are wired by color; a color outside these six gets no field update.
			foreach (var colorWeightPair in this.levelData.colorWeights) {
				if (colorWeightPair.color == BubbleColorMask.blue)	
					colorWeightPair.WeightChangedEvent += OnBlueWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.green)
					colorWeightPair.WeightChangedEvent += OnGreenWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.red)
					colorWeightPair.WeightChangedEvent += OnRedWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.yellow)
					colorWeightPair.WeightChangedEvent += OnYellowWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.pink)
					colorWeightPair.WeightChangedEvent += OnPinkWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.purple)
					colorWeightPair.WeightChangedEvent += OnPurpleWeightChanged;
			}

			levelData.startingBubbles.Changed += OnStartingBubbleChanged;

			levelData.BubbleCountChangedEvent += OnBubbleCountChanged;
			levelData.StarScore1ChangedEvent += OnStarScore1Changed;
			levelData.StarScore2ChangedEvent += OnStarScore2Changed;
			levelData.StarScore3ChangedEvent += OnStarScore3Changed;

			obstaclesPanelTab.onValueChanged.AddListener (OnObstacleTabValueChanged);
			randomsPanelTab.onValueChanged.AddListener (OnRandomsTabValueChanged);
			tuningPanelTab.onValueChanged.AddListener (OnTuningTabValueChanged);
		}


		protected virtual void Unbind(){
			saveButton.onClick.RemoveListener (OnSaveButtonClicked);
			saveAsButton.onClick.RemoveListener (OnSaveAsButtonClicked);
			loadButton.onClick.RemoveListener (OnLoadButtonClicked);
			newButton.onClick.RemoveListener (OnNewButtonClicked);
			clearButton.onClick.RemoveListener (OnClearButtonClicked);
			topButton.onClick.RemoveListener (OnTopButtonClicked);
			bottomButton.onClick.RemoveListener (OnBottomButtonClicked);
			randomizeButton.onClick.RemoveListener (OnRandomizeButtonClicked);
			redrawButton.onClick.RemoveListener (OnRedrawButtonClicked);
			trimButton.onClick.RemoveListener (OnTrimButtonClicked);
			playButton.onClick.RemoveListener (OnPlayButtonClicked);

			foreach (var paintable in paintables) {
				// Paintables destroyed before this editor compare equal to null under Unity's null
				// check and are skipped.
				if (paintable == null)
					continue;

				paintable.LeftClickEvent -= OnBasePaintableLeftClick;
				paintable.RightClickEvent -= OnBasePaintableRightClick;
			}

			blueWeightInputField.onEndEdit.RemoveListener (OnBlueWeightInputWeightEditEnd);
			greenWeightInputField.onEndEdit.RemoveListener (OnGreenWeightInputWeightEditEnd);
			redWeightInputField.onEndEdit.RemoveListener (OnRedWeightInputWeightEditEnd);
			yellowWeightInputField.onEndEdit.RemoveListener (OnYellowWeightInputWeightEditEnd);
			purpleWeightInputField.onEndEdit.RemoveListener (OnPinkWeightInputWeightEditEnd);
			tealWeightInputField.onEndEdit.RemoveListener (OnPurpleWeightInputWeightEditEnd);

			starScore1InputField.onEndEdit.RemoveListener (OnStarScore1InputWeightEditEnd);
			starScore2InputField.onEndEdit.RemoveListener (OnStarScore2InputWeightEditEnd);
			starScore3InputField.onEndEdit.RemoveListener (OnStarScore3InputWeightEditEnd);

			startingBubble1Button.ColorChangedEvent -= OnStartingBubble1ButtonChanged;
			startingBubble2Button.ColorChangedEvent -= OnStartingBubble2ButtonChanged;
			startingBubble3Button.ColorChangedEvent -= OnStartingBubble3ButtonChanged;
			bubbleCounterUI.ValueChanged -= OnBubbleCounterGUIChanged;

			foreach (var colorWeightPair in this.levelData.colorWeights) {
				if (colorWeightPair.color == BubbleColorMask.blue)
					colorWeightPair.WeightChangedEvent -= OnBlueWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.green)
					colorWeightPair.WeightChangedEvent -= OnGreenWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.red)
					colorWeightPair.WeightChangedEvent -= OnRedWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.yellow)
					colorWeightPair.WeightChangedEvent -= OnYellowWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.pink)
					colorWeightPair.WeightChangedEvent -= OnPinkWeightChanged;
				else if (colorWeightPair.color == BubbleColorMask.purple)
					colorWeightPair.WeightChangedEvent -= OnPurpleWeightChanged;
			}

			levelData.startingBubbles.Changed -= OnStartingBubbleChanged;

			levelData.BubbleCountChangedEvent -= OnBubbleCountChanged;
			levelData.StarScore1ChangedEvent -= OnStarScore1Changed;
			levelData.StarScore2ChangedEvent -= OnStarScore2Changed;
			levelData.StarScore3ChangedEvent -= OnStarScore3Changed;

			obstaclesPanelTab.onValueChanged.RemoveListener (OnObstacleTabValueChanged);
			randomsPanelTab.onValueChanged.RemoveListener (OnRandomsTabValueChanged);
			tuningPanelTab.onValueChanged.RemoveListener (OnTuningTabValueChanged);
		}

		private void OnBasePaintableLeftClick(BasePaintable paintable) {
			activePaint1 = paintable;
		}

		private void OnBasePaintableRightClick(BasePaintable paintable) {
			activePaint2 = paintable;
		}

		virtual protected void OnDestroy() {
			Unbind ();
		}

		/// <summary>
		/// Every frame the mouse position is turned into a grid cell through the main camera. The
		/// left button drives activePaint1. The right button drives activePaint2, and only on
		/// frames when the left one did not fire. A tool that is not click-only paints on every
		/// frame the button is held; a click-only tool paints only on the press frame.
		/// </summary>
		void Update () {
			
			var worldPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			var gridPosition = board.GetIndexFromWorldPoint (worldPos);
			var validPos = board.IsValidGridPosition (gridPosition);

			// A left tool that was replaced while hovering gets its hover exit here.
			if (previousActivePaint1 != null && previousActivePaint1 != activePaint1 && previousActivePaint1.isHovering)
				OnPaintableHoverExit (previousActivePaint1);

			// With no left tool, nothing below runs: the right tool cannot paint and
			// previousActivePaint1 is not updated.
			if (activePaint1 == null)
				return;
			
			if (validPos) {

				// Painting
				if ((Input.GetMouseButton (0) && !activePaint1.clickOnly) || Input.GetMouseButtonDown (0))
					OnPaintableClicked (activePaint1, gridPosition);
				
				else if (activePaint2 != null) {
					if ((Input.GetMouseButton (1) && !activePaint2.clickOnly) || Input.GetMouseButtonDown (1))
						OnPaintableClicked (activePaint2, gridPosition);
				}
				
				// when hover
				if (!activePaint1.isHovering)
					OnPaintableHoverEnter (activePaint1, gridPosition);
				else 
					OnPaintableHoverStay (activePaint1, gridPosition);
			} else {
				// Moving off the board ends the left tool's hover.
				if(activePaint1.isHovering)
					OnPaintableHoverExit(activePaint1);
			}

			previousActivePaint1 = activePaint1;
		}
		
		private void OnPaintableClicked(IPaintable paintable, GridPosition gridPosition) {
			paintable.OnClick (this, gridPosition);
		}

		private void OnPaintableHoverEnter(IPaintable paintable, GridPosition gridPosition) {
			paintable.OnHoverEnter(this, gridPosition);
		}

		private void OnPaintableHoverStay(IPaintable paintable, GridPosition gridPosition) {
			paintable.OnHoverStay(this, gridPosition);
		}

		private void OnPaintableHoverExit(IPaintable paintable) {
			paintable.OnHoverExit(this);
		}


		/// <summary>
		/// Uses the editor-only save panel; a cancelled panel gives an empty path and returns
		/// false. Only the chosen name is kept, so the file is always written under
		/// levelDataDirectoryPath with the txt extension, whatever folder was picked.
		/// </summary>
		public bool SaveAs() {
			var path = UnityEditor.EditorUtility.SaveFilePanel ("Save level", Application.dataPath + levelDataDirectoryPath, fileNameWithoutExt, fileExt);
			return !String.IsNullOrEmpty (path) && Save (Path.GetFileNameWithoutExtension (path) + "." + fileExt);
		}

		/// <summary>
		/// Trims empty rows and scrolls to the bottom, then saves under the current name. If the
		/// level has no name, it asks for one through SaveAs.
		/// </summary>
		public bool Save() {
			Trim ();
			Bottom ();

			if (String.IsNullOrEmpty (fileNameWithoutExt)) {
				return SaveAs ();
			}

			return Save (fileNameWithoutExt + "." + fileExt);
		}
		
		public void Top() {
			var pos = board.bubbleContainer.position;
			pos.y = board.maxY;
			board.bubbleContainer.position = pos;
		}
		
		public void Bottom() {
			board.bubbleContainer.position = board.bubbleContainer.position + Vector3.up * board.GetScrollAmount(10, false);
		}
		
		/// <summary>
		/// Removes the empty rows above and below the content; boards of one row or fewer stay as
		/// they are. The top cut is rounded down to an even count. For example, first occupied row
		/// 5 removes rows 0 to 3, while a first occupied row of 0 or 1 removes nothing at the top.
		/// </summary>
		public void Trim () {
			if (board.rowCount <= 1)	return;
			
			var first = board.firstOccupiedRow;
			if (first >= 2) {
				if (first % 2 != 0) {
					first--;
				}
				board.RemoveRows (0, first);
			}
			
			// Counted after the top cut. For example, 12 rows with last occupied row 7 give 12 - 1
			// - 7 = 4 rows, starting at row 8.
			var last = board.rowCount - 1 - board.lastOccupiedRow;
			board.RemoveRows (board.lastOccupiedRow + 1, last);
		}
		
		/// <summary>
		/// Calls Normalize on each board bubble that implements IRandomizable; other bubbles are
		/// untouched.
		/// </summary>
		public virtual void Redraw() {
			var cells = board.cells;
			foreach (var cell in cells) {
				var normalizable = cell as IRandomizable;
				if (normalizable != null)
					normalizable.Normalize ();
			}
		}
		
		/// <summary>
		/// Each randomizer's active random bubble is reset first, and then every IRandomizable
		/// bubble is randomized.
		/// </summary>
		public virtual void Randomize() {
			
			foreach (var colorRandomizer in levelData.colorRandomizers)
				colorRandomizer.ResetActiveRandomBubble ();
			
			var cells = board.cells;
			foreach (var cell in cells) {
				var randomizable = cell as IRandomizable;
				if (randomizable != null)
					randomizable.Randomize ();
			}
		}

		/// <summary>
		/// Plays only after Save succeeds, so the name handed to TestLevel is the file just
		/// written; a cancelled SaveAs stops here.
		/// </summary>
		public virtual void Test() {
			if (Save ()) {
				TestLevel (fileNameWithoutExt);
			}
		}
		
		private void OnSaveButtonClicked() {
			Save ();
		}
		
		private void OnSaveAsButtonClicked() {
			SaveAs ();
		}
		
		private void OnLoadButtonClicked() {
			// Uses the editor-only open panel, filtered to the txt extension; an empty path means
			// it was cancelled.
			var path = UnityEditor.EditorUtility.OpenFilePanel ("Load level", Application.dataPath + levelDataDirectoryPath, fileExt);
			if (!String.IsNullOrEmpty (path))
				Load (path);
		}
		
		private void OnNewButtonClicked() {
			New ();
		}

		/// <summary>
		/// Clears the bubbles and restores the default settings, then empties the name so
		/// levelIndex becomes 0 and the next Save goes through SaveAs. lastLoadedLevel is left as
		/// it was.
		/// </summary>
		public virtual void New () {
			ClearBoard ();
			SetDefaultLevelSettings ();

			fileNameWithoutExt = String.Empty;
			levelName.text = fileNameWithoutExt;
		}

		private void OnClearButtonClicked() {
			ClearBoard ();
		}

		/// <summary>
		/// Takes the cells before Clear so their GameObjects can still be destroyed. Unlike Load,
		/// it does not resize the board.
		/// </summary>
		private void ClearBoard(){
			var cells = board.cells;
			board.Clear ();
			foreach (var c in cells)
				Destroy (c.gameObject);
		}
		
		private void OnTopButtonClicked() {
			Top ();
		}
		
		private void OnBottomButtonClicked() {
			Bottom ();
		}
		
		private void OnRandomizeButtonClicked() {
			Randomize ();
		}
		
		private void OnRedrawButtonClicked() {
			Redraw ();
		}
		
		private void OnTrimButtonClicked() {
			Trim ();
			Bottom ();
		}
		
		private void OnPlayButtonClicked() {
				Test ();
		}



		/// <summary>
		/// A successful parse stores the blue weight, while unparsable text assigns the stored
		/// weight back unchanged. The same pattern repeats for each color and, with int.TryParse,
		/// for the star scores.
		/// </summary>
		private void OnBlueWeightInputWeightEditEnd(string text){
			float weight;
			if (float.TryParse (text, out weight)) {
				colorWeightPair [BubbleColorMask.blue].weight = weight;
			} else {
				colorWeightPair [BubbleColorMask.blue].weight = colorWeightPair [BubbleColorMask.blue].weight;
			}
		}
		private void OnGreenWeightInputWeightEditEnd(string text){
			float weight;
			if (float.TryParse (text, out weight)) {
				colorWeightPair [BubbleColorMask.green].weight = weight;
			} else {
				colorWeightPair [BubbleColorMask.green].weight = colorWeightPair [BubbleColorMask.green].weight;
			}
		}
		private void OnRedWeightInputWeightEditEnd(string text){
			float weight;
			if (float.TryParse (text, out weight)) {
				colorWeightPair [BubbleColorMask.red].weight = weight;
			} else {
				colorWeightPair [BubbleColorMask.red].weight = colorWeightPair [BubbleColorMask.red].weight;
			}
		}
		private void OnYellowWeightInputWeightEditEnd(string text){
			float weight;
			if (float.TryParse (text, out weight)) {
				colorWeightPair [BubbleColorMask.yellow].weight = weight;
			} else {
				colorWeightPair [BubbleColorMask.yellow].weight = colorWeightPair [BubbleColorMask.yellow].weight;
			}
		}
		private void OnPinkWeightInputWeightEditEnd(string text){
			float weight;
			if (float.TryParse (text, out weight)) {
				colorWeightPair [BubbleColorMask.pink].weight = weight;
			} else {
				colorWeightPair [BubbleColorMask.pink].weight = colorWeightPair [BubbleColorMask.pink].weight;
			}
		}
		private void OnPurpleWeightInputWeightEditEnd(string text){
			float weight;
			if (float.TryParse (text, out weight)) {
				colorWeightPair [BubbleColorMask.purple].weight = weight;
			} else {
				colorWeightPair [BubbleColorMask.purple].weight = colorWeightPair [BubbleColorMask.purple].weight;
			}
		}

		/// <summary>
		/// Only whole numbers parse, so text like "1500.5" keeps the stored score.
		/// </summary>
		private void OnStarScore1InputWeightEditEnd(string text){
			int score;
			if (int.TryParse (text, out score)) {
				levelData.starScore1 = score;
			} else {
				levelData.starScore1 = levelData.starScore1;
			}
		}
		private void OnStarScore2InputWeightEditEnd(string text){
			int score;
			if (int.TryParse (text, out score)) {
				levelData.starScore2 = score;
			} else {
				levelData.starScore2 = levelData.starScore2;
			}
		}
		private void OnStarScore3InputWeightEditEnd(string text){
			int score;
			if (int.TryParse (text, out score)) {
				levelData.starScore3 = score;
			} else {
				levelData.starScore3 = levelData.starScore3;
			}
		}

		/// <summary>
		/// Slots 0 to 2 of startingBubbles follow the three buttons; OnStartingBubbleChanged
		/// carries changes the other way.
		/// </summary>
		private void OnStartingBubble1ButtonChanged(BubbleColorMask color){
			levelData.startingBubbles [0] = color;
		}		
		private void OnStartingBubble2ButtonChanged(BubbleColorMask color){
			levelData.startingBubbles [1] = color;
		}		
		private void OnStartingBubble3ButtonChanged(BubbleColorMask color){
			levelData.startingBubbles [2] = color;
		}
		private void OnBubbleCounterGUIChanged(int value){
			levelData.bubbleCount = value;
		}


		/// <summary>
		/// The handlers from here on write level data changes back into the UI controls.
		/// </summary>
		private void OnBlueWeightChanged(float value){
			blueWeightInputField.text = value.ToString ();
		}
		private void OnGreenWeightChanged(float value){
			greenWeightInputField.text = value.ToString ();
		}
		private void OnRedWeightChanged(float value){
			redWeightInputField.text = value.ToString ();
		}
		private void OnYellowWeightChanged(float value){
			yellowWeightInputField.text = value.ToString ();
		}
		private void OnPinkWeightChanged(float value){
			purpleWeightInputField.text = value.ToString ();
		}
		private void OnPurpleWeightChanged(float value){
			tealWeightInputField.text = value.ToString ();
		}
		/// <summary>
		/// An index above 2 is ignored.
		/// </summary>
		private void OnStartingBubbleChanged(int index){
			if (index == 0)
				OnStartingBubble1Changed (levelData.startingBubbles [0]);
			else if (index == 1)
				OnStartingBubble2Changed (levelData.startingBubbles [1]);
			else if (index == 2)
				OnStartingBubble3Changed (levelData.startingBubbles [2]);
		}
		private void OnStartingBubble1Changed(BubbleColorMask color){
			startingBubble1Button.activeColorMask = color;
		}
		private void OnStartingBubble2Changed(BubbleColorMask color){
			startingBubble2Button.activeColorMask = color;
		}
		private void OnStartingBubble3Changed(BubbleColorMask color){
			startingBubble3Button.activeColorMask = color;
		}
		private void OnBubbleCountChanged(int value){
			bubbleCounterUI.value = value;
		}

		private void OnStarScore1Changed(int value){
			starScore1InputField.text = value.ToString ();
		}
		private void OnStarScore2Changed(int value){
			starScore2InputField.text = value.ToString ();
		}
		private void OnStarScore3Changed(int value){
			starScore3InputField.text = value.ToString ();
		}

		/// <summary>
		/// Each tab shows its panel while on and hides it while off.
		/// </summary>
		private void OnObstacleTabValueChanged(bool isOn){
			obstaclesPanel.gameObject.SetActive (isOn);
		}
		private void OnRandomsTabValueChanged(bool isOn){
			randomsPanel.gameObject.SetActive (isOn);
		}
		private void OnTuningTabValueChanged(bool isOn) {
			tuningPanel.gameObject.SetActive(isOn);
		}
		
	}
}
