/*
 * Runs the game as a singleton: it reads menu and pause input, keeps lists of live blocks, balls,
 * shots and powerups that those objects add and remove themselves from, and turns block hits and
 * pickups into score, lives and a smoothed intensity that scales speed. Paddles, shots and
 * powerups call back into it through RegisterObject, DeregisterObject, RegisterBlockHit,
 * GetLootToDrop, RegisterPowerupPickup and PaddleDestroyed. Losing the last ball or the paddle
 * leads to LoseLife, which clears the field, pushes blocks back and respawns a paddle after
 * spawnDelay, or ends the game. Start must run before the property setters are used, since each
 * one reports to the UI controller it finds there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum GameState {start, gameplay, pause, gameover}
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, which Unity runs before the Start methods where the other scripts read it.
    /// </summary>
    public static GameController instance;
    public const float MAX_INTENSITY = 100f;

    public GameObject paddlePrefab;
    /// <summary>
    /// Largest upward shift given to the blocks on a lost life; only blocks within twice this
    /// distance of the end zone trigger a push.
    /// </summary>
    public float maxDistanceReversedOnLoss;
    [Tooltip("Delay between death and spawning a new paddle")]
    public float spawnDelay;

    public List<PowerupSpec> powerupSpecs;
    [Tooltip("If set, only this one will spawn")]
    public PowerupSpec testPowerupSpec;

    /// <summary>
    /// Start writes each entry's index, and Update moves to the next entry once the score passes
    /// the current one's threshold.
    /// </summary>
    public List<DifficultyLevel> difficulties;

    [HideInInspector]
    public AudioController audioController;
    [HideInInspector]
    public DifficultyLevel difficulty;

    private UIController uiController;
    private GameObject endZone;
    private BlockInstantiator blockInstantiator;
    /// <summary>
    /// Edge flag for the menu: true while the horizontal axis is held, so one press changes the
    /// difficulty by one step.
    /// </summary>
    private bool isXAxisInUse = false;

    // game objects
    private PaddleController paddle;
    /// <summary>
    /// Registries filled by the objects themselves; ClearField and LoseLife walk them, and losing
    /// the last ball costs a life.
    /// </summary>
    private List<BallController> balls;
    private List<BlockController> blocks;
    private List<ShotController> shots;
    private List<PowerupController> powerups;


    // exposed properties
    public GameState gameState {
        get {return _gameState;}
        private set {
            _gameState = value;
            // Every state change goes to the UI, so uiController must be set before the first
            // assignment in Start.
            uiController.UpdateState(value);
        }
    }
    private GameState _gameState;
    public int chosenDifficulty {
        get {return _chosenDifficulty;}
        set {
            // Clamped to a valid index: with three levels, 5 becomes 2 and -1 becomes 0, so the
            // menu stops at either end.
            _chosenDifficulty = Mathf.Clamp(value, 0, difficulties.Count - 1);
            uiController.UpdateDifficulty(chosenDifficulty);
        }
    }
    private int _chosenDifficulty;
    public int livesLeft {
        get {return _lives;}
        set {
            _lives = value;
            uiController.UpdateLives(livesLeft);
        }
    }
    private int _lives;
    public bool movementEnabled {
        get {return _movementEnabled;}
        set {_movementEnabled = value;}
    }
    private bool _movementEnabled;
    /// <summary>
    /// Paddles compare themselves with this each frame and destroy themselves when they are not it.
    /// </summary>
    public PaddleController livePaddle {get{return paddle;}}

    /// <summary>
    /// Recomputed on each read from the block hit streak: zero below minBlocksForIntensity, then
    /// linear, plus the holdover from the last lost life, capped at 100. Example: min 10, max 50,
    /// 35 hits and holdover 10 give 100*25/50 + 10 = 60.
    /// </summary>
    public float intensity {
        get {
            float blocksIntensity;
            if(blocksCount < difficulty.minBlocksForIntensity){
                blocksIntensity = 0f;
            }else {
                blocksIntensity = (
                    MAX_INTENSITY * (blocksCount - difficulty.minBlocksForIntensity)
                    /difficulty.maxBlocksForIntensity
                ) ;
            }
            blocksIntensity += holdoverIntensity;

            return Mathf.Min(MAX_INTENSITY, blocksIntensity);
        }
    }
    /// <summary>
    /// Smoothed copy of intensity, moved toward it once per Update; speedModifier reads this one so
    /// speed changes gradually.
    /// </summary>
    public float continuousIntensity {
        get {
            return _continuousIntensity;
        }
    }
    private float _continuousIntensity;
    /// <summary>
    /// Part of the intensity carried across a lost life, capped by maxHoldoverIntensity; StartGame
    /// zeroes it.
    /// </summary>
    private float holdoverIntensity;

    /// <summary>
    /// Maps continuous intensity 0..100 linearly onto 1..maxSpeedModifier: with a maximum of 1.5
    /// and intensity 50, 1 + 50*0.5/100 = 1.25. Mover multiplies its velocity by it.
    /// </summary>
    public float speedModifier {
        get {
            return 1f + (
                continuousIntensity
                 * (difficulty.maxSpeedModifier - 1f)
                 / MAX_INTENSITY
            );
        }
    }

    // mechanics
    private int score;
    private int highScore;
    /// <summary>
    /// Block hits since the last start or lost life; also the points the next hit is worth, so hits
    /// score 1, 2, 3 and so on.
    /// </summary>
    private int blocksCount;
    /// <summary>
    /// Grows by 100 per pickup and is added to the score in full, so pickups score 100, 200, 300
    /// until the counters reset.
    /// </summary>
    private int powerupsCount;

    /// <summary>
    /// Cleared in FixedUpdate so GetLootToDrop rolls at most once between physics steps, even when
    /// several blocks break together.
    /// </summary>
    private bool lootToDropCalledThisFrame;
    /// <summary>
    /// Type of the last powerup that actually dropped; it is left out of the next pick, so within a
    /// game a type does not drop twice in a row unless a test spec is set.
    /// </summary>
    private PowerupType lastDrop;


    // Methods
    // MonoBehaviour
    void Awake()
    {
        // Only the first instance is kept; later copies destroy their GameObject.
        if(instance == null){
            instance = this;
        } else{
            Destroy(gameObject);
        }
        DontDestroyOnLoad(this);
        balls =  new List<BallController>();
        blocks =  new List<BlockController>();
        shots =  new List<ShotController>();
        powerups =  new List<PowerupController>();
        audioController = GetComponentInChildren<AudioController>();
    }
    void Start()
    {
        endZone = GameObject.FindGameObjectWithTag("EndZone");
        uiController = GameObject.FindGameObjectWithTag("UICanvas").GetComponent<UIController>();
        blockInstantiator = FindObjectOfType<BlockInstantiator>();
        // Each entry learns its position so Update can fetch the next level by index + 1.
        for (int i = 0; i < difficulties.Count; i++)
        {
            difficulties[i].index = i;
        }
        // Runs after uiController is found because the setter reports to it; the clamp turns 1
        // into 0 if only one level exists.
        chosenDifficulty = 1;
        gameState = GameState.start;
        // Below any reachable score, so the first finished game, even at 0 points, counts as a new
        // high score.
        highScore = -1;
    }
    void Update()
    {
        switch (gameState)
        {
            case GameState.start:
                if(Input.GetKeyDown(KeyCode.Space)){
                    StartGame();
                }
                // Horizontal input steps the difficulty by one per press; it fires again only
                // after the axis returns to zero.
                float hAxis = Input.GetAxisRaw("Horizontal");
                if(hAxis != 0f){
                    if(!isXAxisInUse){
                        chosenDifficulty += (int)Mathf.Sign(hAxis);
                        isXAxisInUse = true;
                    }
                } else {
                    isXAxisInUse = false;
                }
                break;
            case GameState.gameplay:
                if(Input.GetButtonDown("Pause")){
                    SetPause(true);
                }
                break;
            case GameState.pause:
                if(Input.GetButtonDown("Pause")){
                    SetPause(false);
                }
                break;
            // After game over Space restarts at once and Pause returns to the menu.
            case GameState.gameover:
                if(Input.GetKeyDown(KeyCode.Space)){
                    StartGame();
                }
                if(Input.GetButtonDown("Pause")){
                    ReturnToStart();
                }
                break;
            default:
                break;

        }

        // Eases toward the target: rises by 1/120 of the gap per frame and falls by 1/30, so drops
        // are four times faster. Example: target 60 and current 0 give +0.5 this frame.
        float continuousIntensityDelta = intensity - _continuousIntensity;
        if(continuousIntensityDelta > 0f){
            continuousIntensityDelta /= 120f;
        } else{
            continuousIntensityDelta /= 30f;
        }
        // Snaps once the step is tiny so the value settles exactly on the target.
        if(Mathf.Abs(continuousIntensityDelta) > 0.0001f){
            _continuousIntensity += continuousIntensityDelta;
        } else{
            _continuousIntensity = intensity;
        }

        // get new difficulty level if the previous was surpassed
        if(score > difficulty.scoreThreshold
           && difficulty.index + 1 < difficulties.Count
        ){
            // Advances at most one level per frame and stops at the last entry; the level never
            // goes back down during a game.
            difficulty = difficulties[difficulty.index + 1];
        }
    }
    void FixedUpdate()
    {
        // FixedUpdate runs before the collision callbacks of its physics step, so each step opens
        // one loot roll.
        lootToDropCalledThisFrame = false;
    }

    // game logic
    void SpawnPaddle()
    {
        audioController.Play("SpawnSynth");
        // Stored as the live paddle; the new paddle creates and holds its own ball in its Start.
        paddle = Instantiate(paddlePrefab).GetComponent<PaddleController>();
    }
    void LoseLife()
    {
        // Counts spare paddles: starting at 3, the game ends only when a loss takes it to -1, so
        // four paddles are played; the UI sees -1 before it is set back to 0.
        livesLeft--;
        audioController.Play("ReloadSynth");
        if(livesLeft == -1){
            livesLeft = 0;
            // Game over waits spawnDelay, the same pause a respawn gets.
            StartCoroutine(DelayedGameOver());
        } else {
            // then we lose life
            holdoverIntensity = Mathf.Min(intensity, difficulty.maxHoldoverIntensity);
            ResetCounters();
            // Freezes movers that listen to this flag until the new paddle launches its ball
            // through ShootBalls.
            movementEnabled = false;
            // Balls, shots and powerups go; blocks stay and may be pushed back below.
            ClearField(true, false, true, true);
            float maxHeight = maxDistanceReversedOnLoss * 2;
            // Starts at maxHeight so that, with no block nearer than that, no push happens.
            float closestBlock = maxHeight;
            foreach(var block in blocks){
                if(block != null){
                    // Vertical distance from the block to the end zone; null entries are skipped.
                    float height = Mathf.Abs(block.transform.position.y - endZone.transform.position.y);
                    if(height < closestBlock){
                        closestBlock = height;
                    }
                }
            }

            if(closestBlock < maxHeight){
                // move the matrix n units upwards
                float a = maxDistanceReversedOnLoss/Mathf.Pow(maxHeight, 2);
                float b = -2 * maxDistanceReversedOnLoss/maxHeight;
                float c = maxDistanceReversedOnLoss;
                float x = a * Mathf.Pow(closestBlock, 2) + b * closestBlock +c;
                Vector3 offset = Vector3.up * x;
                foreach(var block in blocks){
                    if(block != null){
                        block.MovePosition(offset);
                    } else{
                        Debug.LogWarning("There's a destroyed block on the list");
                    }
                }
                // The block spawn position shifts by the same offset; StartGame resets it.
                blockInstantiator.MoveSpawnPosition(offset);
            }
            StartCoroutine(DelayedSpawn());
        }
    }
    void ResetCounters()
    {
        blocksCount = 0;
        powerupsCount = 0;
    }

    // Aux
    void AddScore(int points)
    {
        score += points;
        uiController.UpdateScore(score, points);
    }
    /// <summary>
    /// Flags pick which registries to empty. Shots and powerups are destroyed with deregister
    /// false, so DeregisterObject does not edit the list being walked; each list is cleared after
    /// its loop instead.
    /// </summary>
    void ClearField(bool balls = false, bool blocks = false, bool shots = false, bool powerups = false)
    {
        if(balls){
            foreach(var ball in this.balls){
                ball.Destroy(false);
            }
            this.balls.Clear();
        }
        if(blocks){
            foreach(var block in this.blocks){
                block.Destroy(false, false);
            }
            this.blocks.Clear();
        }
        if(shots){
            foreach(var shot in this.shots){
                shot.Destroy(false, false);
            }
            this.shots.Clear();
        }
        if(powerups){
            foreach(var powerup in this.powerups){
                powerup.Destroy(false, false);
            }
            this.powerups.Clear();
        }
    }
    void SplitBalls()
    {
        // Split count is 2 while fewer than three balls are live and 1 otherwise, passed to every
        // ball.
        int count = balls.Count < 3? 2 : 1;
        foreach(var ball in balls){
            ball.Split(count);
        }
    }
    void SetSuperBall(bool value, float duration = 0)
    {
        foreach (var ball in balls)
        {
            ball.SetSuper(value, duration);
        }
    }

    // public methods
    // loot methods
    public void RegisterObject(MonoBehaviour mono)
    {
        // Matches the exact runtime type, so a subclass of any of these only logs a warning.
        System.Type monoType = mono.GetType();
        if(monoType == typeof(BlockController)){
            ArrAdd(blocks, (BlockController)mono);
        } else if(monoType == typeof(ShotController)){
            ArrAdd(shots, (ShotController)mono);
        } else if(monoType == typeof(BallController)){
            ArrAdd(balls, (BallController)mono);
        } else if (monoType == typeof(PowerupController)){
            ArrAdd(powerups, (PowerupController)mono);
        } else{
            Debug.LogWarning("Tried to register an object of type " + mono.GetType());
        }
    }
    public void DeregisterObject(MonoBehaviour mono)
    {
        System.Type monoType = mono.GetType();
        if(monoType == typeof(BlockController)){
            blocks.Remove((BlockController)mono);
        } else if(monoType == typeof(ShotController)){
            shots.Remove((ShotController)mono);
        } else if(monoType == typeof(BallController)){
            balls.Remove((BallController)mono);
            // The last ball leaving costs a life: the paddle is destroyed and its reference
            // dropped before LoseLife runs.
            if(balls.Count == 0) {
                paddle.Destroy();
                paddle = null;
                LoseLife();
            }
        } else if (monoType == typeof(PowerupController)){
            powerups.Remove((PowerupController)mono);
        } else{
            Debug.LogWarning("Tried to deregister an object of type " + mono.GetType());
        }
    }
    /// <summary>
    /// Adds only when absent, so an object that registers twice is listed once; returns whether it
    /// was added.
    /// </summary>
    internal static bool ArrAdd<T>(List<T> list, T obj)
    {
        if(list.Contains(obj)){
            Debug.LogWarning("Tried to register" + typeof(T) + "already registered");
            return false;
        } else {
            list.Add(obj);
            return true;
        }
    }

    public void PaddleDestroyed()
    {
        // Called by the paddle after it leaves via the end zone; with the reference null,
        // GetLootToDrop returns nothing until the next paddle spawns.
        paddle = null;
        LoseLife();
    }
    public PowerupSpec GetLootToDrop()
    {
        // Chance picked by the number of live powerups: 0 uses the first entry, 4 the last, and
        // five or more skip the roll.
        float[] probabilities = {0.5f, 0.1f, 0.05f, 0.01f, 0.01f}; // 0, 1, 2, 3, 4
        // No roll when one already ran this step, while no paddle exists, or before the hit streak
        // reaches minBlocksForDrop.
        if(lootToDropCalledThisFrame || paddle == null || blocksCount < difficulty.minBlocksForDrop){
            return null;
        }
        else{ // roll for drop
            // Set before the roll, so a failed roll also uses up this step's chance.
            lootToDropCalledThisFrame = true;    
            int powerupCount = powerups.Count;
            if(powerupCount < probabilities.Length){
                PowerupSpec DoChooseLoot(){
                    // A test spec skips every filter, including the no-repeat rule.
                    if(testPowerupSpec != null){
                        return testPowerupSpec;
                    }

                    List<int> validPowerupIndices = new List<int>();
                    for (int i = 0; i < powerupSpecs.Count; i++)
                    {
                        PowerupSpec spec = powerupSpecs[i];
                    
                        if(spec.type == lastDrop){
                            continue;
                        }
                        // else, validate by type
                        switch (spec.type)
                        {
                            // Filters: multiball and shoot wait while more than three balls are
                            // live, life while at maxLives, superball while more than one ball is
                            // live or the only ball is already super, and sticky while the paddle
                            // is sticky.
                            case PowerupType.multiBall:
                                if(balls.Count > 3){
                                    continue;
                                }
                                break;
                            case PowerupType.life:
                                if(livesLeft >= difficulty.maxLives){
                                    continue;
                                }
                                break;
                            case PowerupType.shoot:
                                if(paddle.isShooting || balls.Count > 3){
                                    continue;
                                }
                                break;
                            case PowerupType.superBall:
                                if(balls.Count > 1 || balls.Count > 0 && balls[0].super){
                                    continue;
                                }
                                break;
                            case PowerupType.sticky:
                                if(paddle.isSticky){
                                    continue;
                                }
                                break;
                            default:
                                break;
                        }
                        validPowerupIndices.Add(i); // if not invalidated yet, add it to the valids
                    }
                    // If every spec was filtered out there is nothing to drop.
                    if(validPowerupIndices.Count == 0){
                        return null;
                    }
                    // Integer Random.Range excludes the upper bound, so each remaining spec is
                    // equally likely.
                    int index = Random.Range(0, validPowerupIndices.Count);
                    return powerupSpecs[validPowerupIndices[index]];
                }

                // The table entry for the current powerup count is passed to the roll; only a
                // passing roll picks a spec.
                if(Utils.RandomBool(probabilities[powerupCount])){
                    var loot = DoChooseLoot();
                    if(loot == null || loot.type == PowerupType.none){ // last chance
                        return null;
                    }
                    // Recorded only for a real drop, so a failed roll keeps the previous
                    // exclusion.
                    lastDrop = loot.type;
                    return loot;
                } else {
                    return null;
                }
            } else{ // powerup count > 4
                return null;
            }
        }
    }

    public void RegisterPowerupPickup(PowerupSpec spec)
    {
        // Most pickups end superball mode; superball turns it on for spec.duration and life adds
        // one. The paddle sets its own shoot and sticky state before calling here.
        switch (spec.type)
        {
            case PowerupType.shoot:
                SetSuperBall(false);
                break;
            case PowerupType.life:
                livesLeft++;
                break;
            case PowerupType.multiBall:
                SetSuperBall(false);
                SplitBalls();
                break;
            case PowerupType.superBall:
                SetSuperBall(true, spec.duration);
                break;
            case PowerupType.cancel:
                SetSuperBall(false);
                break;
            case PowerupType.sticky:
                SetSuperBall(false);
                break;
        }
        // Pickups score on a rising scale like block hits: 100, then 200, and so on until the
        // counters reset.
        powerupsCount += 100;
        AddScore(powerupsCount);
        uiController.ShowPowerup(spec.displayName, spec.color);
        if(spec.type == PowerupType.cancel){
            audioController.Play("PowerdownSynth");
        } else {
            audioController.Play("PowerupSynth");
        }
    }

    public void RegisterBlockHit()
    {
        // Each hit scores the streak length: the fifth hit since the last reset is worth 5.
        blocksCount += 1;
        AddScore(blocksCount);
    }
    
    // game logic
    public void StartGame()
    {
        // Only from the menu or after game over; ignored during play or pause.
        if(gameState == GameState.start || gameState == GameState.gameover){
            ClearField(true, true, true, true);
            // Play starts frozen until the spawned paddle launches its ball.
            movementEnabled = false;
            livesLeft = 3;
            score = 0;
            holdoverIntensity = 0f;
            ResetCounters();
            uiController.InitScore(score);
            difficulty = difficulties[chosenDifficulty];
            blockInstantiator.ResetSpawnPosition();
            // none excludes no type from the first roll.
            lastDrop = PowerupType.none;
            // The state becomes gameplay now, while the paddle appears only after spawnDelay.
            StartCoroutine(DelayedSpawn());
            gameState = GameState.gameplay;
        }
    }
    public void SetPause(bool value)
    {
        // Only gameplay and pause switch between each other; a time scale of 0 halts FixedUpdate
        // and WaitForSeconds, so a pending respawn waits out the pause.
        if (gameState == GameState.pause && !value)
        {
            Time.timeScale = 1f;
            gameState = GameState.gameplay;
        } else if(gameState == GameState.gameplay && value){
            Time.timeScale = 0f;
            gameState = GameState.pause;
        }
    }
    public void ReturnToStart()
    {
        // From pause: time is restored first, then the field is emptied and the menu returns with
        // movement re-enabled.
        if (gameState == GameState.pause)
        {
            SetPause(false);
            ClearField(true, false, true, true);
            // Blocks are left in place here; StartGame clears them. A pending spawn or game over
            // is stopped, and during the spawn delay there is no paddle.
            StopAllCoroutines();
            if(paddle != null){
                paddle.Destroy();
            }
            paddle = null;
            movementEnabled = true;
            gameState = GameState.start;
        } else if(gameState == GameState.gameover){
            gameState = GameState.start;
        }
    }

    // coroutines
    IEnumerator DelayedSpawn()
    {
        // Scaled wait, so pausing lengthens the delay.
        yield return new WaitForSeconds(spawnDelay);
        SpawnPaddle();
    }
    IEnumerator DelayedGameOver()
    {
        yield return new WaitForSeconds(spawnDelay);
        audioController.Play("GameoverSynth");
        // The UI gets the old high score and whether it was beaten, before highScore is updated.
        uiController.ShowHighScore(score > highScore, highScore);
        if(score > highScore){
            highScore = score;
        }
        gameState = GameState.gameover;
    }
}
