/*
 * Runs one stage of the defence game. On Awake it fits the orthographic camera to the screen,
 * builds the gun, laser towers and three special weapons from the current player's upgrade stats,
 * and picks a wave template, plus a boss template on every tenth stage. It then sizes the object
 * pools from those enemy counts. Each unpaused frame, Update ticks special-weapon cooldowns,
 * regenerates and shows base life, and calls UpdateGenerator, which spawns the template's waves
 * one after another through GenerateWave onto a 30-slot grid to the right of the screen. Enemies
 * join the shared Enemies list in GenerateWave and leave it through KilledEnemy. An empty list
 * after the last wave, or base life reaching zero, starts the WinDefeat coroutine once; it pays
 * the bonus, freezes time and shows the end panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOnLevel : MonoBehaviour {

    #region Static
    /// <summary>
    /// Seconds between consecutive bombs of one special-weapon strike; swTimeOfFly is the wait
    /// before the first bomb of that strike.
    /// </summary>
    private const float swShotsDelay = 0.15f;
    private const float swTimeOfFly = 0.3f;

    private const float tangentOfRotation = 1.732f;
    /// <summary>
    /// Length of each enemy slot's random jitter, and also the gun's x inset from the left edge of
    /// the view.
    /// </summary>
    private const float randomPosOffset = 0.4f;

    /// <summary>
    /// The spawn grid has enemiesInColumn * numOfColumns = 30 slots; xOffset is the gap from the
    /// right view edge to the first column, the top margin of the grid, and the line a wave's
    /// tracked enemy must cross before the next wave may start.
    /// </summary>
    private const int enemiesInColumn = 6;
    private const int numOfColumns = 5;
    private const float xOffset = 3.5f;

    /// <summary>
    /// Enemy depth is tied to height: z = y * 0.1 for both grid slots and their random offsets.
    /// </summary>
    [HideInInspector]
    public const float enemyYtoZCoef = 0.1f;

    #endregion

    public Canvas canvas;

    /// <summary>
    /// Written by Pause and PauseNoGUI; Update does nothing while it is true.
    /// </summary>
    [HideInInspector]
    public bool gamePaused = true;   //Used by other scripts to get the current game state.
	
    private LanguageSet language;

	[HideInInspector]
	public Camera Cam;              //Cached game camera.
	
	/// <summary>
	/// Corners of the visible area, filled in Awake in the order bottom-left, top-left, top-right,
	/// bottom-right, with y taken as plus or minus orthographicSize around 0.
	/// </summary>
	[HideInInspector]
	public Vector3[] ScreenPositions;          //Screen positions on the game plane.

    /// <summary>
    /// Indexed by the same 0 to 19 backdrop index as the loaded level sprite; null entries are
    /// allowed and skipped.
    /// </summary>
    public ParticleSystem[] levelParticles;                     //Game screen level slats.

	/// <summary>
	/// Index 0 is shown at full life and the last index at zero life; Update picks between them by
	/// the life fraction.
	/// </summary>
	public Sprite[] baseSprites;            //Array of changing game base state sprites.

	private SpriteRenderer levelPlane;
	private SpriteRenderer basePlane;       //Cached game base screen sprite renderer.
	public GameObject gui_LoadingScreenPrefab;  //Loading screen before level.
	
	public GameObject guiPause;             //Pause screen.
    public GameObject guiWinDefeat;         //Game end screen.
    public GameObject bossWarningPrefab;    //Boss warning GUI that appears when boss is about to spawn.

    private Transform lifeBar;              //Cached current base life bar.
    private Text txt_Life;                  //Base current life label.
    private Text txt_Stage;                 //Game stage text label.
    private Text txt_Waves;                 //Waves counting text label.
    private Text txt_Money;                 //Cached current money text label.

    public Gun gun;                         //Player gun object.

    /// <summary>
    /// Stays null when the player's "LaserT" stat is 0.
    /// </summary>
    private Gun_LaserTower[] LaserTowers;   //Laser towers objects.

	private Vector3 tapPos;                 //Screen tap position.
	private Vector3 tapPos2;                //Screen tap position for two fingers.

	private Vector3 swPos;                  //Special weapon position in the game world.
	
	/// <summary>
	/// Awake and Update index entries 0, 1 and 2 directly, so the list needs at least three weapons
	/// in that order.
	/// </summary>
	public List<SpecWeapon> SpecWeapons;    //Special weapons satistics.
	
	private Vector3 actionPos;              //Special weapon action position.

    private ButtonPressed buttonPressed;    //Last pressed button controller.
	
	private bool defeated;                  //Defeat flag.

    private int curStage;	                //Current game stage.

    private int kills;                      //Enemies killed count.
    /// <summary>
    /// Sum of enemyPrice over every kill this stage; it is already added to the player's money at
    /// each kill and is only displayed on the end panel.
    /// </summary>
    private int killsMoney;                 //Money from killing enemies.

	private float startPlayerLife;          //Base starting life
	/// <summary>
	/// Kept between 0 and startPlayerLife: HitBase floors it at 0 and Update caps regeneration at
	/// the start value.
	/// </summary>
	private float curPlayerLife;            //Base current life.
    private float selfRepair;               //Self repairing rate.
	
	public Transform basePositionT;         //Base game object position.

	private Player player;					//Current player.

    private WaveTemplatesMGR waveMgr;               //Ref to wave manager.
    private WaveTemplate wavesTemplate;             //Current enemy wave template.
    [HideInInspector]
    public WaveTemplate bossTemplate;               //Current boss wave template.
    [HideInInspector]
    public LinkedList<Enemy> Enemies;               //List of enemies on the current stage.

    private bool allWavesAreGenerated;              //Flag is true when all waves are generated.
    private bool winCoroutineStarted;               //Flag is true after win coroutine was started.

    private AudioSource audioSourceMusic;           //Source object for background music
    [HideInInspector]
    public AudioSource audioSourceBugHit;           //Source object for enemy hit sound
    private AudioSource audioSourceBaseHit;         //Source object for base hit sound
    private AudioSource audioSourceGUI;
    public AudioClip[] baseHitSounds;               //Array of base hit sounds.
    public AudioClip[] enemyHitSounds;               //Array of enemy hit sounds.
    public AudioClip WinMusic;                        //Win song
    public AudioClip DefeatMusic;                     //Defeat song.
    public AudioClip swReloadSound;                   //Special weapon reload sound.

    public ObjectsToPoolStruct objectsToPool;         //Struct with objects prefabs to pool.

    public BaseHitGUI baseHitSlats;                   //Base hit sprite slats helper script.

	private int templIndex;                         //Current template index.
	private int curBaseSpriteIndex;                 //Current index of the base damage sprite.

	private Vector3[] Positions;                    //Positions of enemies on the field
	private Vector3[] PositionsRandomOffsets;       //Random pos offsets for enemies
	private int[] PositionIndeces;                  //Array with position indeces
    private int[] PositionIndecesShuffled;          //Shuffled array with position indeces
    /// <summary>
    /// Despite its name, this holds the spawned enemy with the greatest x, which UpdateGenerator
    /// watches to decide when the next wave may come.
    /// </summary>
    private Enemy closestEnemy;                     //Ref to closest enemy to the base
    [HideInInspector]
    public Enemy bossEnemy;                         //Ref to current boss enemy
    /// <summary>
    /// Set when the watched enemy crosses the line, not when a wave spawns; wave delays are
    /// measured from here.
    /// </summary>
    private float lastWaveTime;                     //Time of the last generated wave
    private int waveIndex;                          //Index of the current wave
    /// <summary>
    /// Set by PrepearEemyGenerator; UpdateGenerator spawns nothing for the first 2 seconds after
    /// that.
    /// </summary>
    private float generatorStartedTime = -1;        //Time of enemy generator start.

    /// <summary>
    /// Starts true so the first wave can spawn; set false after each spawn and back to true when
    /// the watched enemy crosses the line.
    /// </summary>
    private bool readyToGenNextWave = true;         //Flag is true when sleeping period between waves is passed
    private bool loadFinScene;                    //Flag means that game should ne loaded after current game.

    /// <summary>
    /// -1 means no special-weapon gizmo is being dragged; otherwise it indexes SpecWeapons.
    /// </summary>
    private int curSWType = -1;                     //Currently active special weapon type.

    //Base position on the x axis.
    public float basePosition
    {
        get
        {
            return basePositionT.position.x;
        }
    }
	
	
	/// <summary>
	/// Setup order matters here: ScreenPositions must exist before LoadPlayerData places the gun
	/// and towers, and LoadPlayerData must run before the stage-dependent and pool-sizing code,
	/// because it sets curStage, the gun stats and each weapon's numOfBombs.
	/// </summary>
	void Awake () 
	{
        //Disable canvases in Awake to prvent a visiual bug.
        PauseNoGUI(false);
        // Both panels stay active during setup and are switched off again at the end of Awake.
        guiWinDefeat.SetActive(true);
        guiPause.SetActive(true);

        language = LanguageSet.instance;

        gamePaused = false;
        defeated = false;
        winCoroutineStarted = false;
        kills = 0;
        killsMoney = 0;

        ScreenPositions = new Vector3[4];
		Cam = Camera.main;

        //Set cam size
        float orthoSize = 18.5f;
        // Example for 16:9: screenAspect is 1.778, camAspect is clamped to 1.65, orthographicSize
        // is 18.5 / 3.3 = 5.606 and the camera x is -9.25 + 5.606 * 1.778 = 0.717.
        float screenAspect = (Screen.width * 1f) / (Screen.height * 1f);
        float camAspect = Mathf.Clamp((Screen.width * 1f) / (Screen.height * 1f), 1.4f, 1.65f);

        Cam.orthographicSize = orthoSize / (2 * camAspect);

        // With this x the left edge always lands at -orthoSize / 2 = -9.25, whatever the aspect;
        // only the right edge moves, giving a view about 19.93 units wide at 16:9.
        Cam.transform.position = new Vector3(-orthoSize/2 + Cam.orthographicSize * (Screen.width * 1f) / (Screen.height * 1f), Cam.transform.position.y, Cam.transform.position.z);

		// Corner y values ignore the camera's own y, so the field is assumed to be centred on y =
		// 0.
		ScreenPositions[0] = new Vector3 (-Cam.orthographicSize * screenAspect + Cam.transform.position.x, -Cam.orthographicSize, 0);
		ScreenPositions[1] = new Vector3 (-Cam.orthographicSize * screenAspect + Cam.transform.position.x , Cam.orthographicSize, 0);
		ScreenPositions[2] = new Vector3 (Cam.orthographicSize * screenAspect + Cam.transform.position.x, Cam.orthographicSize, 0);
		ScreenPositions[3] = new Vector3 (Cam.orthographicSize * screenAspect + Cam.transform.position.x, -Cam.orthographicSize, 0);

        // The scene must contain objects named basePlane and levelPlane with SpriteRenderers;
        // GameObject.Find returns null otherwise.
        basePlane = GameObject.Find("basePlane").GetComponent<SpriteRenderer>();
        levelPlane = GameObject.Find("levelPlane").GetComponent<SpriteRenderer>();

        // Four box colliders on the "Bullets_Explosions" layer are placed just outside the view:
        // top and bottom 0.5 beyond the edges and 3 units wider than the view, right 0.5 beyond
        // the edge, left 2.5 beyond it.
        GameObject bulletColliderUp = new GameObject("BulletColliderUp");

        BoxCollider bc1 = bulletColliderUp.AddComponent<BoxCollider>();
        bc1.size = new Vector3(ScreenPositions[2].x - ScreenPositions[1].x + 3, 1, 2);
        bc1.center = new Vector3(Cam.transform.position.x - 1.5f, ScreenPositions[1].y + 0.5f);
        bc1.gameObject.layer = LayerMask.NameToLayer("Bullets_Explosions");

        GameObject bulletColliderDown = new GameObject("BulletColliderDown");
        BoxCollider bc2 = bulletColliderDown.AddComponent<BoxCollider>();
        bc2.size = new Vector3(ScreenPositions[2].x - ScreenPositions[1].x + 3, 1, 2);
        bc2.center = new Vector3(Cam.transform.position.x - 1.5f, ScreenPositions[0].y - 0.5f);
        bc2.gameObject.layer = LayerMask.NameToLayer("Bullets_Explosions");

        GameObject bulletColliderRight = new GameObject("BulletColliderRight");
        BoxCollider bc3 = bulletColliderRight.AddComponent<BoxCollider>();
        bc3.size = new Vector3(1, ScreenPositions[1].y - ScreenPositions[0].y + 2, 2);
        bc3.center = new Vector3(ScreenPositions[2].x + 0.5f, 0);
        bc3.gameObject.layer = LayerMask.NameToLayer("Bullets_Explosions");

        GameObject bulletColliderLeft = new GameObject("BulletColliderLeft");
        BoxCollider bc4 = bulletColliderLeft.AddComponent<BoxCollider>();
        bc4.size = new Vector3(1, ScreenPositions[1].y - ScreenPositions[0].y, 2);
        bc4.center = new Vector3(ScreenPositions[0].x - 2.5f, 0);
        bc4.gameObject.layer = LayerMask.NameToLayer("Bullets_Explosions");

        // Sets player, curStage, the gun, the towers, weapon stats and base life; everything after
        // this line reads those values.
        LoadPlayerData();
				
		//Set Air strike parameters.
        SpecWeapons [0].isReady = true;
        // CalcPositions fills PrefabPositions, the per-angle bomb offsets SWAction later reads.
        SpecWeapons[0].btn_Button = GameObject.Find("Button_swExplosion").GetComponent<Button>();
        SpecWeapons[0].gui_Timer = SpecWeapons[0].btn_Button.GetComponentInChildren<SW_Timer>();
        SpecWeapons [0].gui_Timer.gameObject.SetActive (false);
		SpecWeapons [0].CalcPositions ();
		
		//Set Cryo BOmb parameters.
		SpecWeapons [1].isReady = true;
        SpecWeapons[1].btn_Button = GameObject.Find("Button_swFreeze").GetComponent<Button>();
        SpecWeapons[1].gui_Timer = SpecWeapons[1].btn_Button.GetComponentInChildren<SW_Timer>();
        SpecWeapons[1].gui_Timer.gameObject.SetActive(false);
		SpecWeapons [1].CalcPositions ();
		
		//Set Gas bomb parameters.
		SpecWeapons [2].isReady = true;
        SpecWeapons[2].btn_Button = GameObject.Find("Button_swGas").GetComponent<Button>();
        SpecWeapons[2].gui_Timer = SpecWeapons[2].btn_Button.GetComponentInChildren<SW_Timer>();
        SpecWeapons[2].gui_Timer.gameObject.SetActive(false);
		SpecWeapons [2].CalcPositions ();

        // Integer division groups stages by ten and Mathf.Repeat wraps after 20 groups: stages 1
        // to 10 load "lvl_01", stage 11 loads "lvl_02", stage 201 wraps back to "lvl_01".
        int levelPlaneIndex = (int)Mathf.Repeat((curStage - 1) / 10, 20f);
        levelPlane.sprite = Resources.Load<Sprite>("lvl_" + (levelPlaneIndex + 1).ToString("00"));

        // Uses the same index, so levelParticles needs 20 entries.
        if (levelParticles[levelPlaneIndex] != null)
        {
            levelParticles[levelPlaneIndex].gameObject.SetActive(true);
        }

        //Set UI
        lifeBar = GameObject.Find("LifeBarFull").transform;
        txt_Life = GameObject.Find("txt_Life").GetComponent<Text>();

        txt_Stage = GameObject.Find("txt_Day").GetComponent<Text>();
        // The first argument is the lookup key and the second is the fallback text.
        txt_Stage.text = language.GetUIData("day", "day") + "-" + curStage;

        txt_Waves = GameObject.Find("txt_Wave").GetComponent<Text>();

        txt_Money = GameObject.Find("txt_Money").GetComponent<Text>();
        txt_Money.text = "$" + Player.curPlayerInstance.money;

        guiWinDefeat.transform.FindDeepChild("txt_EndlessMode").gameObject.SetActive(player.endlessMode);

        //Init enemy waves list.
        Enemies = new LinkedList<Enemy>();

        //Create waves manager and get templates
        waveMgr = Instantiate(Resources.Load<WaveTemplatesMGR>("WaveTemplatesMGR"));
        waveMgr.endlessMode = player.endlessMode;

        //Get wave template for the current stage
        allWavesAreGenerated = false;
        // With several candidates, one is picked at random; the int overload of Random.Range
        // excludes the upper bound, so every index can be chosen.
        List<WaveTemplate> templatesList = waveMgr.GetTemplatesForStage(curStage);
        if (templatesList.Count == 0)
        {
            wavesTemplate = null;
            Debug.LogError("No waves templates were found for stage:" + curStage);
        }
        else if (templatesList.Count > 1)
        {
            wavesTemplate = templatesList[Random.Range(0, templatesList.Count)];
        }
        else
        {
            wavesTemplate = templatesList[0];
        }

        //Calculate enemy numbers for the template
        if (wavesTemplate != null) waveMgr.CalcTemplateNs(wavesTemplate, curStage);

        //Get boss template
        bossTemplate = null;
        // Boss stages are every multiple of 10.
        if (isBossStage)
        {
            List<WaveTemplate> bossTemplatesList = waveMgr.GetTemplatesForStage(curStage, true);

            if (bossTemplatesList.Count != 0)
            {
                bossTemplate = bossTemplatesList[Random.Range(0, bossTemplatesList.Count)];
            }

            //Calculate enemy numbers for the template
            if (bossTemplate != null)
            {
                waveMgr.CalcTemplateNs(bossTemplate, curStage);
            }
            else
            {
                Debug.LogError("No boss waves templates were found for stage:" + curStage);
            }
        }


        //Pool enemies.
        List<GameObject> enemyPrefabs = new List<GameObject>();
        // Pool sizes per distinct prefab come from two figures: the total count across all waves
        // and the largest single-wave count.
        List<int> enemyPrefabAmmount = new List<int>();
        List<int> enemyPrefabAmmountMax = new List<int>();
        int bug201_perWave = 0;
        int bug202_perWave = 0;
        int bug103_perWave = 0;

        // Enemy types repeated across waves are merged by prefab reference, adding to the total
        // and raising the max when needed.
        for (int i = 0; i < wavesTemplate.EnemyWaves.Count; i++)
        {
            int indexOfPrefab = enemyPrefabs.IndexOf(wavesTemplate.EnemyWaves[i].enemyPrefab);
            if (indexOfPrefab == -1)
            {
                enemyPrefabs.Add(wavesTemplate.EnemyWaves[i].enemyPrefab);
                enemyPrefabAmmount.Add(wavesTemplate.EnemyWaves[i].N);
                enemyPrefabAmmountMax.Add(wavesTemplate.EnemyWaves[i].N);
            }
            else
            {
                enemyPrefabAmmount[indexOfPrefab] += wavesTemplate.EnemyWaves[i].N;

                if (wavesTemplate.EnemyWaves[i].N > enemyPrefabAmmountMax[indexOfPrefab])
                {
                    enemyPrefabAmmountMax[indexOfPrefab] = wavesTemplate.EnemyWaves[i].N;
                }
            }

            // Per-type sums size the pools for the effects those types spawn: ShootingBall_1,
            // ShootingBall_2 and KamikadzeExplosion.
            if(wavesTemplate.EnemyWaves[i].enemyType == EnemyWave.EnemyType.Bug_201)
            {
                bug201_perWave += wavesTemplate.EnemyWaves[i].N;
            }

            if (wavesTemplate.EnemyWaves[i].enemyType == EnemyWave.EnemyType.Bug_202)
            {
                bug202_perWave += wavesTemplate.EnemyWaves[i].N;
            }

            if (wavesTemplate.EnemyWaves[i].enemyType == EnemyWave.EnemyType.Bug_103)
            {
                bug103_perWave += wavesTemplate.EnemyWaves[i].N;
            }
        }

        if (bossTemplate != null)
        {
            for (int i = 0; i < bossTemplate.EnemyWaves.Count; i++)
            {
                // Boss wave prefabs are loaded by the enemyType enum name, so a prefab with that
                // exact name must exist in Resources.
                bossTemplate.EnemyWaves[i].enemyPrefab = Resources.Load<GameObject>(bossTemplate.EnemyWaves[i].enemyType.ToString());
                // The equation string has its "stage" and "life" tokens replaced with the stage
                // number and the prefab's base life before parsing; the first boss wave is then
                // overwritten with bossLifeEquation just below.
                bossTemplate.EnemyWaves[i].enemyLife = EquationParser.parseMathString(waveMgr.enemyLifeEquation
                    .Replace("stage", curStage.ToString())
                    .Replace("life", bossTemplate.EnemyWaves[i].enemyPrefab.GetComponent<Enemy>().life.ToString()));

                int indexOfPrefab = enemyPrefabs.IndexOf(bossTemplate.EnemyWaves[i].enemyPrefab);
                if (indexOfPrefab == -1)
                {
                    enemyPrefabs.Add(bossTemplate.EnemyWaves[i].enemyPrefab);
                    enemyPrefabAmmount.Add(bossTemplate.EnemyWaves[i].N);
                    enemyPrefabAmmountMax.Add(bossTemplate.EnemyWaves[i].N);
                }
                else
                {
                    enemyPrefabAmmount[indexOfPrefab] += bossTemplate.EnemyWaves[i].N;

                    if (bossTemplate.EnemyWaves[i].N > enemyPrefabAmmountMax[indexOfPrefab])
                    {
                        enemyPrefabAmmountMax[indexOfPrefab] = bossTemplate.EnemyWaves[i].N;
                    }
                }

                if (bossTemplate.EnemyWaves[i].enemyType == EnemyWave.EnemyType.Bug_201)
                {
                    bug201_perWave += bossTemplate.EnemyWaves[i].N;
                }

                if (bossTemplate.EnemyWaves[i].enemyType == EnemyWave.EnemyType.Bug_202)
                {
                    bug202_perWave += bossTemplate.EnemyWaves[i].N;
                }

                if (bossTemplate.EnemyWaves[i].enemyType == EnemyWave.EnemyType.Bug_103)
                {
                    bug103_perWave += bossTemplate.EnemyWaves[i].N;
                }
            }

            //Set bos boss life
            bossTemplate.EnemyWaves[0].enemyLife = EquationParser.parseMathString(waveMgr.bossLifeEquation
                .Replace("stage", curStage.ToString())
                .Replace("life", bossTemplate.EnemyWaves[0].enemyPrefab.GetComponent<Enemy>().life.ToString()));
        }

        //Init wave counter
        txt_Waves.text = language.GetUIData("wave", "WAVE") + ":1/" + wavesTemplate.EnemyWaves.Count;

        // Builds the spawn grid and starts the 2 second delay before the first wave.
        PrepearEemyGenerator();

        for (int i = 0; i < enemyPrefabs.Count; i++)
        {
            // Example: one prefab in waves of 5, 8 and 10 gives max(23 / 1.4 = 16, 10) = 16; a
            // single wave of 10 gives max(7, 10) = 10, so the pool always covers the largest wave.
            ObjectPool.SetObjectCapacity(enemyPrefabs[i], Mathf.Max((int)(enemyPrefabAmmount[i]/1.4), enemyPrefabAmmountMax[i]));
        }

        // Explosion pools hold 1.8 times the average enemies per wave, rounded up; sparkles hold 4
        // times that average.
        ObjectPool.SetObjectCapacity(objectsToPool.BugExplosion, Mathf.CeilToInt(wavesTemplate.summOfEnemies/wavesTemplate.EnemyWaves.Count * 1.8f));
        ObjectPool.SetObjectCapacity(objectsToPool.BugExplosionFreeze, Mathf.CeilToInt(wavesTemplate.summOfEnemies / wavesTemplate.EnemyWaves.Count * 1.8f));
        ObjectPool.SetObjectCapacity(objectsToPool.ShootingBall_1, bug201_perWave);
        ObjectPool.SetObjectCapacity(objectsToPool.ShootingBall_2, bug202_perWave);
        ObjectPool.SetObjectCapacity(objectsToPool.Sparkles, (int)(wavesTemplate.summOfEnemies / wavesTemplate.EnemyWaves.Count * 4d));
        ObjectPool.SetObjectCapacity(objectsToPool.KamikadzeExplosion, bug103_perWave);

        // Each weapon needs one bomb and one tail per bomb of a single strike.
        ObjectPool.SetObjectCapacity(SpecWeapons[0].prefab.gameObject, SpecWeapons[0].numOfBombs);
        ObjectPool.SetObjectCapacity(SpecWeapons[0].tail.gameObject, SpecWeapons[0].numOfBombs);

        ObjectPool.SetObjectCapacity(SpecWeapons[1].prefab.gameObject, SpecWeapons[1].numOfBombs);
        ObjectPool.SetObjectCapacity(SpecWeapons[1].tail.gameObject, SpecWeapons[1].numOfBombs);

        ObjectPool.SetObjectCapacity(SpecWeapons[2].prefab.gameObject, SpecWeapons[2].numOfBombs);
        ObjectPool.SetObjectCapacity(SpecWeapons[2].tail.gameObject, SpecWeapons[2].numOfBombs);

        // Bullets alive at once is about crossing time times fire rate: a 19.93-wide view at speed
        // 40 with fireRate 10 gives ceil(0.498 * 10) = 5.
        float flightTime = Mathf.Abs(ScreenPositions[0].x - ScreenPositions[2].x) / gun.bulletSpeed;
        int bulletNum = Mathf.CeilToInt(flightTime * gun.fireRate);

        ObjectPool.SetObjectCapacity(objectsToPool.Bullet, bulletNum);
        ObjectPool.SetObjectCapacity(objectsToPool.FatalShot, Mathf.CeilToInt(bulletNum * gun.fatalShotProb));

        // Stops any coroutine started on this behaviour so far.
        StopAllCoroutines ();


		// The object needs at least four AudioSource components in this order: enemy hit, base
		// hit, music, GUI.
		audioSourceBugHit = GetComponents<AudioSource>()[0];
		audioSourceBaseHit = GetComponents<AudioSource>()[1];
        audioSourceMusic = GetComponents<AudioSource>()[2];
        audioSourceGUI = GetComponents<AudioSource>()[3];

        // Music ignores AudioListener.volume, which the sound toggle sets to 0 or 1, so it is
        // muted only through its own mute flag.
        audioSourceMusic.ignoreListenerVolume = true;

		// Chained assignment: the saved muteMusic value goes to the toggle and then to the music
		// source's mute.
		audioSourceMusic.mute = canvas.transform.FindDeepChild("tgl_Music").GetComponent<Toggle>().isOn = player.muteMusic;

        canvas.transform.FindDeepChild("tgl_Sound").GetComponent<Toggle>().isOn = player.muteSound;
        // A toggle that is on means muted, both here and in OnSoundToggle.
        AudioListener.volume = player.muteSound ? 0 : 1;

        gamePaused = false;
        guiWinDefeat.SetActive(false);
        guiPause.SetActive(false);

    }

	//Load Player data (upgrades statictics)
	private void LoadPlayerData()
	{
        // Each GetValues(false) array holds a stat's numbers by position; some stats use the first
        // value only, others the second and third too.
        player = Player.curPlayerInstance;

        curStage = player.stage;

        //Set Player's gun params.
        float doubleProb = player.GetPropByName("Double").GetValues(false)[0] / 100.0f;  //Player's "Double" stat is used as probability for double fire.
        // The "Double" stat chooses the prefab and scales fire rate: Double 0 gives Gun_1 at full
        // FireRate, while Double 50 gives Gun_2 with FireRate multiplied by 0.5.
        if (doubleProb == 0)
        {
            gun = ((GameObject)Instantiate(Resources.Load("Gun_1"))).GetComponent<Gun>();
        }
        else
        {
            gun = ((GameObject)Instantiate(Resources.Load("Gun_2"))).GetComponent<Gun>();
        }

        // Turns a zero probability into a multiplier of 1, so a gun without the upgrade keeps its
        // full rate.
        if (doubleProb == 0) doubleProb = 1;
		
        // x is the left view edge plus 0.4 and z is -5; the y expression evaluates to 0.
        gun.transform.position = new Vector3 (ScreenPositions[0].x + randomPosOffset, (ScreenPositions[1].y - ScreenPositions[1].y)/2, -5);
        gun.Init();
		gun.damage = player.GetPropByName ("Damage").GetValues(false)[0];
		gun.fireRate = player.GetPropByName ("FireRate").GetValues(false)[0] * doubleProb;
		gun.push = player.GetPropByName ("Push").GetValues(false)[0];
		gun.fatalShotProb = player.GetPropByName ("Fatal").GetValues(false)[0];


		//Set Player's laser towers.
		int numOfLT = (int)player.GetPropByName ("LaserT").GetValues(false)[0];

		// Tower count comes from the stat cast to int; zero or less creates no towers.
		if (numOfLT > 0) 
		{
			LaserTowers = new Gun_LaserTower[numOfLT];

			for(int i = 0; i < numOfLT; i++)
			{
				LaserTowers[i] = ((GameObject)Instantiate(Resources.Load("LaserTower"))).GetComponent<Gun_LaserTower>();
				// Mathf.Sign returns 1 for 0, so tower 0 sits 1.5 above the bottom edge and tower
				// 1 sits 1.5 below the top edge, both 0.5 right of the left edge.
				LaserTowers[i].transform.position = new Vector3 (ScreenPositions[0].x + 0.5f, ScreenPositions[i].y - Mathf.Sign(i - 1) * 1.5f, -5);
                LaserTowers[i].Init();
				LaserTowers[i].game = this;
				LaserTowers [i].damage = player.GetPropByName ("LaserTPower").GetValues(false)[0];
				// The stat is the reload in seconds and becomes shots per second: a reload of 2
				// gives 0.5.
				LaserTowers [i].fireRate = 1.0f / player.GetPropByName ("LaserTReload").GetValues(false)[0];
			}
		}

		//Air Strick params.
		SpecWeapons [0].prefab.GetComponent<SW_Explosion> ().damage = player.GetPropByName ("Explosion").GetValues(false)[0];
		// Stats are written onto the prefab's components before Awake sets the pool capacity for
		// that prefab.
		SpecWeapons [0].prefab.GetComponent<SW_Explosion> ().push = player.GetPropByName ("Explosion").GetValues(false)[1];
		SpecWeapons [0].numOfBombs = (int)player.GetPropByName ("ExplCount").GetValues(false)[0];
		// The tail's first child is pointed at the bomb prefab it spawns.
		SpecWeapons [0].tail.GetChild (0).GetComponent<SW_Tail> ().sw = SpecWeapons [0].prefab;
		
		//Cryo BOmb params.
		SpecWeapons [1].prefab.GetComponent<SW_Freeze> ().damage = player.GetPropByName ("Freeze").GetValues(false)[0];
		SpecWeapons [1].prefab.GetComponent<SW_Freeze> ().freezeTime = player.GetPropByName ("Freeze").GetValues(false)[1];
		SpecWeapons [1].prefab.GetComponent<SW_Freeze> ().freezeDamageMult = player.GetPropByName ("Freeze").GetValues(false)[2];
		SpecWeapons [1].numOfBombs = (int)player.GetPropByName ("FreezeCount").GetValues(false)[0];
		SpecWeapons [1].tail.GetChild (0).GetComponent<SW_Tail> ().sw = SpecWeapons [1].prefab;
		
		//Gas bomb params.
		SpecWeapons [2].prefab.GetComponent<SW_Gas> ().damage = player.GetPropByName ("Gas").GetValues(false)[0];
		SpecWeapons [2].prefab.GetComponent<SW_Gas> ().slowDownMult = player.GetPropByName ("Gas").GetValues(false)[1];
		SpecWeapons [2].prefab.GetComponent<SW_Gas> ().gasTime = player.GetPropByName ("Gas").GetValues(false)[2];
		SpecWeapons [2].numOfBombs = (int)player.GetPropByName ("GasCount").GetValues(false)[0];
		SpecWeapons [2].tail.GetChild (0).GetComponent<SW_Tail> ().sw = SpecWeapons [2].prefab;

        // Static value shared by all three special weapons.
        SpecWeapon.reloadTime = player.GetPropByName("SWReload").GetValues(false)[0];

		startPlayerLife = curPlayerLife = player.GetPropByName ("Life").GetValues(false)[0];
        selfRepair = player.GetPropByName("SelfRepair").GetValues(false)[0];

	}

	/// <summary>
	/// Pauses, with the pause panel, only when the app goes to the background; returning does not
	/// resume, so the player uses Resume.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
	{
        if (pauseStatus == true)
        {
            Pause(true);
        }
	}

	/// <summary>
	/// Order per frame: gizmo follow, cooldowns, defeat check, regeneration, life UI, base sprite,
	/// wave generation, win check.
	/// </summary>
	void Update () 
	{
        if (gamePaused || defeated) 
		{
            return;
		}

        // The z of 4 is the distance from the camera at which the gizmo is placed under the
        // pointer.
        if (curSWType != -1)
        {
            SpecWeapons[curSWType].gizmo.transform.position = Cam.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 4));
        }

        //Update cooldowns and spec weapon slats.
        for (int i = 0; i < 3; i++)
        {
            // UpdateTimer returning true triggers the reload sound; this happens once per weapon
            // per frame at most.
            if (SpecWeapons[i].UpdateTimer())
            {
                AudioTools.PlaySound(audioSourceGUI, swReloadSound);
            }
        }
		
        //Defeat action
		if (curPlayerLife <= 0 && !winCoroutineStarted)
		{
            // Regeneration is zeroed so the next line cannot lift life back above 0 during the
            // defeat delay.
            selfRepair = 0;
			StartCoroutine(WinDefeat(false));
			winCoroutineStarted = true;
		}

        // Example: selfRepair 2 with a 0.02 s frame adds 0.04 life, never past startPlayerLife.
        curPlayerLife = Mathf.Min(curPlayerLife + selfRepair * Time.deltaTime, startPlayerLife);

        //Update life bar UI
		lifeBar.localScale = new Vector3(curPlayerLife/startPlayerLife , 1, 1);
		// The label truncates toward zero, so 0.9 life shows as 0; the bar's x scale is the life
		// fraction.
		txt_Life.text = ((int)curPlayerLife).ToString ();

        //Update base screen.
		curBaseSpriteIndex = baseSprites.Length - 1 - Mathf.RoundToInt((baseSprites.Length - 1) * curPlayerLife / startPlayerLife);
		
		// Example with 5 sprites at 60% life: 4 - round(4 * 0.6) = 4 - 2 = 2; full life gives
		// index 0 and zero life gives index 4.
		if (basePlane.sprite != baseSprites[curBaseSpriteIndex])
		{
			basePlane.sprite = baseSprites[curBaseSpriteIndex];
		}

        //Generate waves
        UpdateGenerator();
		
        //Player wins upon killing all the enemies.
        if (allWavesAreGenerated && Enemies.Count == 0 && !winCoroutineStarted)
        {
            // The winCoroutineStarted flag also blocks a defeat after the win coroutine has begun,
            // and the reverse.
            StartCoroutine(WinDefeat(true));
            winCoroutineStarted = true;
        }
    }

	//Starts firing the bullets.
	public void StartShooting()
	{
        // Firing stays on until StopShooting is called.
        gun.StartShooting();
	}

	//Stops the fire.
	public void StopShooting()
	{
        gun.StopShooting();
    }

	//Activates the special weapon gizmo for the drag and drop placing.
	//weaponType - Special weapon type; 0 - Air Strike, 1 - Cryo Bomb, 2 - Gas Bomb.
	public void ActivateSpecWeapon(int weaponType)
	{
		// A weapon still on cooldown is ignored and curSWType stays unchanged.
		if (SpecWeapons[weaponType].isReady)
		{
			curSWType = weaponType;
			SpecWeapons[weaponType].gizmo.SetActive(true);
		}
	}
	
	//Deactivates the special weapon gizmo. Used upon dropping the special weapon outside the game field.
	public void DeactivateSpecWeapon()
	{	
	    // Returns early when no gizmo is active, so it is harmless after a press on a weapon that
	    // was not ready.
	    if (curSWType < 0) return;
	    
		SpecWeapons[curSWType].gizmo.SetActive(false);
		curSWType = -1;
	}
	
	//Applies the special weapon under the active gizmo.
	public void ApplySpecialWeapon()
	{
		//Deactivate current special weapon gizmo and
		//activate timer GUI.
		SpecWeapon _sw = SpecWeapons[curSWType];
		// The gizmo's current position is captured here as the strike point, and curSWType is
		// cleared so Update stops moving the gizmo.
		_sw.isReady = false;
        _sw.gizmo.SetActive(false);
		_sw.gui_Timer.gameObject.SetActive(true);
        _sw.gui_Timer.value = 0;
		
		//Launch the coroutine to spawn the bombs on the field.
		StartCoroutine(SWAction(curSWType, _sw.gizmo.transform.position));

		//Disable button
		_sw.btn_Button.interactable = false;
		
		curSWType = -1;
	}
	
	//mouse events methods
	public void OnFieldMouseDown()
	{
		// Shooting starts only while the game is running, but OnFieldMouseUp stops it in any
		// state.
		if (!defeated && !gamePaused)
			StartShooting();
	}
	
	public void OnFieldMouseUp()
	{
		StopShooting();
	}

    /// <summary>
    /// True when the pointer, after pressing a weapon button, has left that button; releasing then
    /// applies the weapon.
    /// </summary>
    private bool swMouseOut = true;
    /// <summary>
    /// Dragging works like this: press activates the gizmo and marks the pointer as inside the
    /// button, exit marks it outside, and release applies the weapon when outside or cancels it
    /// when inside.
    /// </summary>
    public void OnSpecWeaponMouseDown(int weaponType)
    {
        ActivateSpecWeapon(weaponType);
        swMouseOut = false;
    }

    public void OnSpecialWeaponMouseUp()
    {
        // When the pressed weapon was not ready, curSWType never matched, so exit could not set
        // the flag and release falls through to the cancel branch.
        if (swMouseOut) ApplySpecialWeapon();
        else DeactivateSpecWeapon();
    }

    public void OnSpecialWeaponMouseEnter(int weaponType)
    {
        // Enter and exit only count for the weapon currently being dragged.
        if (curSWType != weaponType) return;

        swMouseOut = false;
    }

    public void OnSpecialWeaponMouseExit(int weaponType)
    {
        if (curSWType != weaponType) return;

        swMouseOut = true;
    }

    public void OnPuseButtonClick()
    {
        // Pause does nothing if the game is already paused.
        Pause(true);
    }

    public void OnResumeClick()
    {
        Pause(false);
    }

    public void OnExitClick()
    {
        // Silences all audio and restores time scale before leaving, because Time.timeScale
        // carries over to the next scene.
        AudioListener.volume = 0;
        audioSourceMusic.mute = true;
        PauseNoGUI(false);

        GameObject fadeTextGO = Instantiate(gui_LoadingScreenPrefab);
        fadeTextGO.transform.SetParent(canvas.transform, false);

        SceneManager.LoadScene("MapUpgradeTree");
    }

    public void OnSoundToggle(Toggle toggle)
    {
		// A toggle that is on means muted, and the choice is saved to the player.
		if (toggle.isOn == true) 
		{
			AudioListener.volume = 0;
			player.MuteSound(true);
		}
		else
		{
			AudioListener.volume = 1;
			player.MuteSound(false);
		}
    }

    public void OnMusicToggle(Toggle toggle)
    {

        // Mutes only the music source; other sounds keep playing.
        if (toggle.isOn == true)
        {
            audioSourceMusic.mute = true;
            player.MuteMusic(true);
        }
        else
        {
            audioSourceMusic.mute = false;
            player.MuteMusic(false);
        }
    }

    public void OnContinueClick()
	{
        // Same teardown as OnExitClick; the target scene depends on loadFinScene, which WinDefeat
        // sets after stage 200.
        AudioListener.volume = 0;
        audioSourceMusic.mute = true;
        PauseNoGUI(false);

        GameObject fadeTextGO = Instantiate(gui_LoadingScreenPrefab);
        fadeTextGO.transform.SetParent(canvas.transform, false);

        if (loadFinScene)
        {
			SceneManager.LoadScene("Final");
        }
		else 
		{
			SceneManager.LoadScene("MapUpgradeTree");
		}
    }
	
	//This is a coroutine that is responsible for launching special weapon bombs.
	// sWeaponType - special weapon type; pos - action position
	public IEnumerator SWAction(int sWeaponType, Vector3 pos)
	{
		//Save action position
		actionPos = pos;
		
		//Wait a delay for the plane to fly by and then launch the bombs.
		SpecWeapons[sWeaponType].StartTime = Time.time;          //Timer start time.
		// Cooldown timing starts at launch, before the fly delay; isReady was already cleared by
		// ApplySpecialWeapon.
		SpecWeapons[sWeaponType].isReady = false;
		yield return new WaitForSeconds(swTimeOfFly);
		
		//Pick a random attack angle.
		int rAngle = Random.Range(0, 4);
		
		//Launch the bombs in a certain pattern on the field.
		for(int i = 0; i < SpecWeapons[sWeaponType].numOfBombs; i++)
		{
            // One of four patterns is picked at random, and each bomb's tail spawns at its offset
            // plus the strike point. With 4 bombs they appear at 0.3, 0.45, 0.6 and 0.75 seconds
            // after launch.
            ObjectPool.InstantiateObjectInPool(SpecWeapons[sWeaponType].tail.gameObject, SpecWeapons[sWeaponType].PrefabPositions[rAngle][i] + actionPos, Quaternion.identity);
			yield return new WaitForSeconds(swShotsDelay);
		}

	}


	//Base hit method.
	//damage - damage amount (coresponds to enemy type and size).
	public void HitBase(float damage)
	{
        //Show GUI.
        baseHitSlats.ShowHitGUI(damage);

        //Hit.
        curPlayerLife = Mathf.Max(0, curPlayerLife - damage);

        //Play hit sound.
        AudioTools.PlayRandomSound(audioSourceBaseHit, baseHitSounds, false);

        //Shake cam.
        Cam.GetComponent<ShakeCamera>().ShakeCameraNow(10 * (damage - 2)/13 + 5);
    }

	//Update killed enemy data
	//enemy - enemy object.
	public void KilledEnemy(Enemy enemy)
	{
        // Each kill pays enemyPrice straight into the player's saved money and updates the money
        // label.
        kills++;
        player.SetMoney(player.money + waveMgr.enemyPrice);
        killsMoney += waveMgr.enemyPrice;
		// Removal here is what lets the list empty and the stage be won.
		Enemies.Remove (enemy);

        txt_Money.text = "$" + player.money.ToString();
	}

    private bool isBossStage
    {
        get
        {
            // Stages 10, 20, 30 and so on are boss stages.
            return curStage % 10 == 0;
        }
    }
	
	/// <summary>
	/// Randomizes the array.
	/// </summary>
	/// <param name="array">Array.</param>
	/// <param name="p">Number of leading elements to shuffle; 0 means the whole array.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
    public static void RandomizeArray<T>(T[] array, int p = 0)
    {
        // Shuffles only the first p elements: each slot from index p-1 down to 1 swaps with a
        // random index in 0 to p-1, and elements from p onward are not moved. For example, p = 6
        // on a 30-element array permutes indices 0 to 5 only.
        if (p == 0) p = array.Length;

        for (int i = p; i > 1; i--)
        {
            //Pick random element to swap
            int j = UnityEngine.Random.Range(0, p);
            T temp = array[j];
            array[j] = array[i - 1];
            array[i - 1] = temp;
        }

    }

    private void PrepearEemyGenerator()
    {
        // Slot k is column i * 6 + row j, so the lowest indices belong to the column nearest the
        // screen; GenerateWave relies on this to fill near columns first.
        float xOffsetNew = xOffset;
        float yOffset = 2;
        Positions = new Vector3[enemiesInColumn * numOfColumns];
        PositionsRandomOffsets = new Vector3[enemiesInColumn * numOfColumns];
        PositionIndeces = new int[enemiesInColumn * numOfColumns];
        PositionIndecesShuffled = new int[enemiesInColumn * numOfColumns];

        // Rows are spread evenly from 2 above the bottom edge to 3.5 below the top: with
        // orthographicSize 5.606 that is -3.606 to 2.106, so 5 gaps of 1.142.
        float offset = Mathf.Abs(ScreenPositions[0].y + yOffset - (ScreenPositions[1].y - xOffsetNew)) / ((float)enemiesInColumn - 1);
        float colOffset = 3;

        //Fill Positions.
        int k = 0;
        for(int i = 0; i < numOfColumns; i++)
        {
            // The first column sits 3.5 beyond the right view edge and each next one is 3 further
            // right.
            float xPos = ScreenPositions[3].x + xOffsetNew + colOffset * i;
            for (int j = 0; j < enemiesInColumn; j++)
            {
                Positions[k] = new Vector3(xPos, ScreenPositions[0].y + yOffset + offset * j, (ScreenPositions[0].y + yOffset + offset * j) * enemyYtoZCoef);
                PositionIndeces[k] = k;
                // Each offset points in a random direction with length 0.4; its z follows the same
                // y-to-z rule as the slots.
                Vector3 rndOffset = Random.insideUnitCircle.normalized * randomPosOffset;
                rndOffset.z = rndOffset.y * enemyYtoZCoef;
                PositionsRandomOffsets[k] = rndOffset;

                ++k;
            }
        }

        // Starts the 2 second grace period UpdateGenerator waits for.
        generatorStartedTime = Time.time;
    }

    //Updates the generator
    private void UpdateGenerator()
    {
        // Nothing spawns in the first 2 seconds after the grid is built.
        if (Time.time - generatorStartedTime < 2f) return;

        if (allWavesAreGenerated) {
            return;
        }

        //Generate initial wave.
        if (readyToGenNextWave && waveIndex == 0)
        {
            // The first wave needs no delay; the flag is cleared right after, so the next
            // condition skips without reading EnemyWaves[-1].
            GenerateWave(wavesTemplate.EnemyWaves[waveIndex]);
            txt_Waves.text = language.GetUIData("wave", "WAVE") + ":1/" + wavesTemplate.EnemyWaves.Count;

            readyToGenNextWave = false;
        }

        // Each later wave waits for the previous wave's delay, counted from the moment its watched
        // enemy crossed the line. Example: wave 0 spawns at t=2, crosses at t=9 with delay 3, and
        // wave 1 spawns at t=12.
        if (readyToGenNextWave && Time.time - lastWaveTime >= wavesTemplate.EnemyWaves[waveIndex - 1].delay)
        {
            // Reached once waveIndex has passed the last wave and that wave's delay has elapsed.
            if (waveIndex >= wavesTemplate.EnemyWaves.Count)
            {
                //Spawn boss if needed. 
                if(isBossStage && bossTemplate != null)
                {
                    // Only the first boss wave is spawned, after the warning panel is placed under
                    // the canvas.
                    GameObject fadeTextGO = Instantiate(bossWarningPrefab);
                    fadeTextGO.transform.SetParent(canvas.transform, false);

                    GenerateWave(bossTemplate.EnemyWaves[0]);
                    // GenerateWave appends, so the last list entry is the last enemy of the boss
                    // wave.
                    bossEnemy = Enemies.Last.Value;
                    bossEnemy.life = bossEnemy.curLife = bossTemplate.EnemyWaves[0].enemyLife;
                }

                // From here on UpdateGenerator returns early, and Update waits for the list to
                // empty.
                allWavesAreGenerated = true;
            }
            else
            {
                GenerateWave(wavesTemplate.EnemyWaves[waveIndex]);
                txt_Waves.text = language.GetUIData("wave", "WAVE") + ":" + (waveIndex + 1) + "/" + wavesTemplate.EnemyWaves.Count;
            
                readyToGenNextWave = false;
            }
        }

        if(!readyToGenNextWave)
        {
            // The wave counts as advanced when the watched enemy is gone, returned to the pool, or
            // has moved left past right edge + 3.5, which is the first column's line.
            if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy || closestEnemy.transform.position.x < ScreenPositions[2].x + xOffset)
            {
                readyToGenNextWave = true;
                lastWaveTime = Time.time;
                waveIndex++;
            }
        }
    }

    //Pick positions for the enemies and instantiate enemies.
    public void GenerateWave(EnemyWave enemyWave)
    {
        // Rows here means grid columns to use: N of 1 to 3 uses 1 column, 4 to 6 uses 2, 7 to 12
        // uses 3, 13 to 16 uses 4, and over 16 uses 5. Example: N = 10 shuffles 18 slots and takes
        // 10 of them.
        int numOfRows = 1;
        if (enemyWave.N > 3) numOfRows = 2;
        if (enemyWave.N > 6) numOfRows = 3;
        if (enemyWave.N > 12) numOfRows = 4;
        if (enemyWave.N > 16) numOfRows = 5;

        //Randomize position indeces.
        PositionIndeces.CopyTo(PositionIndecesShuffled, 0);
        // The ordered indices are copied in first, so every wave shuffles from the same starting
        // order.
        RandomizeArray<int>(PositionIndecesShuffled, numOfRows * enemiesInColumn);

        //Pick positions and instantiate enemies.
        for (int i = 0; i < enemyWave.N; i++)
        {
            //Instantiate enemy.
            Enemy e = ObjectPool.InstantiateObjectInPool(enemyWave.enemyPrefab, Positions[PositionIndecesShuffled[i]] + PositionsRandomOffsets[PositionIndecesShuffled[i]], Quaternion.identity).GetComponent<Enemy>();
            // Each spawned enemy gets a back reference to this game and its wave's life value.
            e.game = this;
            e.life = e.curLife = enemyWave.enemyLife;
            Enemies.AddLast(e);

            // A watched enemy that has been deactivated is replaced before the greatest-x
            // comparison.
            if (closestEnemy == null || !closestEnemy.gameObject.activeInHierarchy)
            {
                closestEnemy = e;  
            }

            // Keeps whichever enemy, from this wave or an earlier one still active, is furthest
            // right.
            if (e.transform.position.x > closestEnemy.transform.position.x)
            {
                closestEnemy = e;
            }
        }
    }

    //win defeat coroutine.
    private IEnumerator WinDefeat(bool win)
    {
        // Reaching here already means Update set the flag; the win path may clear it again.
        winCoroutineStarted = true;

        int levelBonus;
        // Win waits in scaled time, so the waits below finish before PauseNoGUI freezes time.
        if (win)
        {
            //Delay by a second.
            yield return new WaitForSeconds(1);

            //If any enemies are still on the field return.
            if (Enemies.Count != 0)
            {
                // If enemies appeared during the wait, the flag is cleared so Update can retry
                // when the list empties again.
                winCoroutineStarted = false;     //Reset flag
                yield break;
            }

            yield return new WaitForSeconds(3);

            guiWinDefeat.transform.FindDeepChild("lbl_Caption").GetComponent<Text>().text = language.GetUIData("levelcompleted", "Level completed");

            if (!player.endlessMode)
            {
                // Finishing stage 10, 20, up to 190 flags a location change; stage 200 instead
                // routes Continue to the "Final" scene.
                if (curStage % 10 == 0 && curStage != 200) MainMenu.locationChanged = true;
                if (curStage == 200)
                {
                    loadFinScene = true;
                    MainMenu.companyFin = true;
                }

                // The bonus equation gets the stage and the remaining life fraction, formatted
                // with the invariant culture so the decimal point is always '.'.
                levelBonus = Mathf.RoundToInt(EquationParser.parseMathString(waveMgr.levelBonusEq
                .Replace("stage", curStage.ToString())
                .Replace("life", (curPlayerLife / startPlayerLife).ToString(System.Globalization.CultureInfo.InvariantCulture))
                ));

                player.SetStage(curStage + 1);
                player.SetMoney(player.money + levelBonus);

                guiWinDefeat.transform.FindDeepChild("txt_EndlessMode").gameObject.SetActive(false);
            }
            else
            {
                // Endless mode also advances the stage and pays the bonus, but shows the endless
                // label and sets neither the location change nor the final-scene flag.
                levelBonus = Mathf.RoundToInt(EquationParser.parseMathString(waveMgr.levelBonusEq
                .Replace("stage", curStage.ToString())
                .Replace("life", (curPlayerLife / startPlayerLife).ToString(System.Globalization.CultureInfo.InvariantCulture))
                ));
                player.SetStage(curStage + 1);
                player.SetMoney(player.money + levelBonus);
                guiWinDefeat.transform.FindDeepChild("txt_EndlessMode").gameObject.SetActive(true);
            }

            audioSourceGUI.clip = WinMusic;
        }
        else
        {
            // Setting defeated stops Update from running at all; the gizmos are hidden in case one
            // was being dragged.
            gun.StopShooting();
            defeated = true;

            SpecWeapons[0].gizmo.gameObject.SetActive(false);
            SpecWeapons[1].gizmo.gameObject.SetActive(false);
            SpecWeapons[2].gizmo.gameObject.SetActive(false);
			
            //Delay by 2 seconds.
            yield return new WaitForSeconds(2);

            // A defeat pays no stage bonus.
            levelBonus = 0;
            //Show Defeat GUI with background and content.
            Color redColor = new Color(0.55f, 0.031f, 0.031f);
            guiWinDefeat.transform.FindDeepChild("lbl_Caption").GetComponent<Text>().text = language.GetUIData("defeat", "defeat");
            guiWinDefeat.transform.FindDeepChild("lbl_Caption").GetComponent<Text>().color = redColor;
            guiWinDefeat.transform.FindDeepChild("Content").GetComponent<Image>().color = redColor;
            guiWinDefeat.transform.FindDeepChild("btn_Continue").GetComponent<Image>().color = redColor;
            
            audioSourceGUI.clip = DefeatMusic;
        }

        // The GUI source ignores the listener pause, so the end music plays while everything else
        // is paused.
        audioSourceGUI.ignoreListenerPause = true;
        // Time is frozen only now, after the coroutine's waits have completed.
        PauseNoGUI(true);
        audioSourceGUI.Play();

        guiWinDefeat.transform.FindDeepChild("txt_WinDay").GetComponent<Text>().text = language.GetUIData("day", "DAY") + " - " + curStage.ToString();
        // Example: 37.4 of 50 life shows as round(74.8) = 75%.
        guiWinDefeat.transform.FindDeepChild("txt_WinLifeValue").GetComponent<Text>().text = Mathf.RoundToInt(100*curPlayerLife/startPlayerLife).ToString() + "%";
        guiWinDefeat.transform.FindDeepChild("txt_WinLifeMoney").GetComponent<Text>().text = levelBonus.ToString() + "$";
        guiWinDefeat.transform.FindDeepChild("txt_WinKillsValue").GetComponent<Text>().text = kills.ToString();
        guiWinDefeat.transform.FindDeepChild("txt_WinKillsMoney").GetComponent<Text>().text = killsMoney.ToString() + "$";
        // The shown total adds kill money, already paid during play, to the bonus just paid.
        guiWinDefeat.transform.FindDeepChild("txt_WinTotalMoney").GetComponent<Text>().text = (killsMoney + levelBonus).ToString() + "$";

        guiWinDefeat.GetComponent<GUI_Animator>().Show();
    }

    public void Pause(bool pause)
    {
        // Repeating the current state is ignored, so the panel animation is not replayed.
        if (gamePaused == pause) return;

        if (pause)
        {
            gamePaused = true;
            Time.timeScale = 0;
            AudioListener.pause = true;
            guiPause.GetComponent<GUI_Animator>().Show();
        }
        else
        {
            gamePaused = false;
            Time.timeScale = 1;
            AudioListener.pause = false;
            guiPause.GetComponent<GUI_Animator>().Hide();
        }
    }

    public void PauseNoGUI(bool pause)
    {
        // Same time and audio switching as Pause, but with no guard and no panel; WinDefeat and
        // the scene-leaving handlers use it.
        if (pause)
        {
            gamePaused = true;
            Time.timeScale = 0;
            AudioListener.pause = true;
        }
        else
        {
            gamePaused = false;
            Time.timeScale = 1;
            AudioListener.pause = false;
        }
    }

}
