/*
 * Moves the hopping player across a grid of platforms spaced 4 units apart: each right or left
 * press starts a fixed-length jump along +x or +z. Update combines the jump step, ice sliding,
 * water drift, moving-platform carry and gravity into one CharacterController.Move per frame.
 * OnControllerColliderHit records the platform underfoot and applies its terrain: ice, quicksand
 * dashes, lava burning, platform breaking and level doors. maxY follows the last platform that
 * isn't falling; dropping 2 units below it starts a fall, and 10 below calls Death. The spawned
 * character's CharacterDescriptor sets factors that are applied here or handed out to other code.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController current;
    public float jumpSeconds = 0.5f;
    public float gravity = 9.81f;
    public float speedOnIce = 10.0f;
    public float speedOnWater = 10.0f;
    public GameObject character;
    public GameObject wings;
    public AudioClip lavaSound;
    public AudioClip gameOverSound;
    [Header("Debug")]
    public GameObject fallbackCharacter;

    CharacterController controller;
    Animator animator;
    Vector3 movementVector;
    float jumpSecondsLeft;
    float secondsFactor;
    bool flying = false;
    bool falling = false;
    Vector3 resurrectPoint;
    bool resurrecting;
    bool blocked;
    bool startsWithItem;
    int iteration;
    int platformSize = 4;
    bool correctionEnabled = true;
    float maxY = 0;
    PlatformDescriptor.TerrainType currentTerrain;
    float iceTime;
    float burningTime;
    int quicksandDashes;
    PlatformDescriptor currentDescriptor;
    GameObject currentPlatform;
    CharacterDescriptor cd;
    float previousXInput;
    string screenshotName = "screenshot.png";
    Vector3 previousPlatformPosition = Vector3.zero;
    float bottomSpace;


    // Use this for initialization
    void Start()
    {
        // GetInput ignores touches in the bottom 12 percent of the screen.
        bottomSpace = Screen.height * 0.12f;
        controller = gameObject.GetComponent<CharacterController>();
        GameObject cc;
        // Uses the character chosen in UserState, or the debug fallback when none is set. cd,
        // animator and the terrain speed factors all come from this instance, so Start must run
        // before Update relies on them.
        if (UserState.character)
        {
            cc = Instantiate(UserState.character.gameObject, Vector3.zero, transform.rotation);
        }
        else {
            cc = Instantiate(fallbackCharacter, Vector3.zero, transform.rotation);
        }
        cd = cc.GetComponent<CharacterDescriptor>();
        speedOnIce *= cd.iceFactor;
        speedOnWater *= cd.waterFactor;
        startsWithItem = cd.startsWithItem;
        cc.transform.SetParent(character.transform, false);
        animator = cc.GetComponent<Animator>();
        // Animation and movement both scale with jump length. With jumpSeconds 0.5, the animation
        // speed is 1.8 and secondsFactor is 2, so a full jump covers exactly one movementVector.
        animator.SetFloat("Speed", 0.9f / jumpSeconds);
        secondsFactor = 1.0f / jumpSeconds;
        current = this;
        if (lavaSound)
            AudioCenter.PrepareClip(lavaSound);
        if (gameOverSound)
            AudioCenter.PrepareClip(gameOverSound);
    }

    void Update()
    {
        int xInput = GetInput();
        if (GameLogic.current.GetState() != GameLogic.GameState.Playing)
            return;

        Vector3 moveDirection = Vector3.zero;
        float gravityEffect = gravity;
        // This is sampled before this frame's jump step, so ice and water act only in frames that
        // began outside a jump, including the frame in which a jump ends.
        bool notJumping = jumpSecondsLeft <= 0;

        if (startsWithItem)
        {
            GameLogic.current.GetItem(ItemDescriptor.ItemType.Usable);
            startsWithItem = false;
        }
        if (flying)
        {
            gravityEffect = 0.0f;
            // While flying, the player climbs 0.4 units per frame until within one unit above
            // maxY, with a small cosine bob on top.
            if (transform.position.y < maxY + 1)
            {
                transform.Translate(Vector3.up * 0.4f);
            }
            transform.Translate(Vector3.up * Mathf.Cos(Time.time * 10) * 0.05f);
        }

        if (resurrecting)
        {
            gravityEffect = 0.0f;
            // Moves 10 percent of the remaining distance each frame and stops once that step is
            // under 0.1, that is, within 1 unit of the point.
            Vector3 directionAux = (resurrectPoint - transform.position) * 0.1f;
            if (directionAux.magnitude < 0.1f)
            {
                resurrecting = false;
            }
            else {
                transform.position = transform.position + directionAux;
            }
        }

        // While stuck in quicksand, each press spends a dash and lifts the player 0.3 units
        // instead of starting a jump.
        if (quicksandDashes > 0 && xInput != 0)
        {
            quicksandDashes--;
            transform.Translate(Vector3.up * 0.3f);
            CreateParticles();
            StepSound();
        }

        // burningTime is the countdown for lava and crash deaths. Gravity is off meanwhile, and
        // Death is called once, on the frame the timer crosses below zero.
        if (burningTime > 0.0f)
        {
            gravityEffect = 0.0f;
            burningTime -= Time.deltaTime;
            if (burningTime < 0.0f)
            {
                GameLogic.current.Death();
            }
        }
        // A new jump needs all of these: no jump in progress, no dashes left, no fall, no burn or
        // crash timer and no door block.
        if (jumpSecondsLeft <= 0 && quicksandDashes == 0 && !falling && burningTime <= 0.0f && !blocked && xInput != 0)
        {

            if (xInput > 0)
            {
                character.transform.localEulerAngles = Vector3.up * 90.0f;
                // Right moves one platform along +x and left moves one along +z, and the model is
                // turned to face that way.
                movementVector = Vector3.right * platformSize;
            }
            else {
                character.transform.localEulerAngles = Vector3.up * 0.0f;
                movementVector = Vector3.forward * platformSize;
            }

            jumpSecondsLeft = jumpSeconds;

            if (!flying)
            {
                animator.SetTrigger("Jump");
            }
            else {
                animator.SetTrigger("Fly");
            }
            //Solves Paper Bug
            float deltaZ = transform.position.z % platformSize;
            // Snaps toward the grid. z modulo 4 is the offset past the last multiple: offsets
            // under 2 are subtracted, larger ones are completed to 4. For example, z at 5.5 on a
            // right jump gives 1.5, so the jump also shifts z by -1.5 and ends at 4. The z snap
            // always applies on right jumps, and on left jumps only when the platform enables
            // correction.
            if (deltaZ != 0.0f)
            {
                if (xInput > 0 || correctionEnabled)
                {
                    if (deltaZ < 2.0f)
                    {
                        movementVector.z -= deltaZ;
                    }
                    else {
                        movementVector.z += (platformSize - deltaZ);
                    }
                }
            }
            // The same snap along x, with a 2.4 threshold. It always applies on left jumps, and on
            // right jumps only when correction is enabled.
            float deltaX = transform.position.x % platformSize;
            //Fishing interest bug
            if (deltaX != 0.0f)
            {
                if (xInput < 0 || correctionEnabled)
                {
                    if (deltaX < 2.4f)
                    {
                        movementVector.x -= deltaX;
                    }
                    else {
                        movementVector.x += (platformSize - deltaX);
                    }
                }
            }
        }

        if (jumpSecondsLeft > 0)
        {
            // Compute movement for this update
            float deltaTime = Mathf.Min(Time.deltaTime, jumpSecondsLeft);
            // Clamping each step to jumpSecondsLeft makes the steps add up to jumpSeconds times
            // secondsFactor, which is one whole movementVector, whatever the frame times.
            moveDirection += deltaTime * secondsFactor * movementVector;
            jumpSecondsLeft -= Time.deltaTime;
            if (jumpSecondsLeft < 0.0f)
            {
                Landing();
            }
        }

        // Only the jump step is turned from local to world space; the ice, water and gravity terms
        // added below are used as world-space values.
        moveDirection = transform.TransformDirection(moveDirection);

        if (iceTime > 0.0f && notJumping)
        {
            // After a right jump (x component larger), the slide runs along +z; otherwise it runs
            // along +x, for at most iceTime seconds at speedOnIce.
            Vector3 iceSpeed = movementVector.x > movementVector.z ? Vector3.forward : Vector3.right;
            moveDirection += iceSpeed * speedOnIce * Mathf.Min(Time.deltaTime, iceTime);
            iceTime -= Time.deltaTime;
            animator.SetBool("Sliding", true);
            if (iceTime <= 0.0f)
                StepSound();
        }
        else {
            animator.SetBool("Sliding", false);
        }

        if (currentTerrain == PlatformDescriptor.TerrainType.Water && !cd.waterIsQuicksand)
        {
            if (notJumping && currentDescriptor)
            {
                // Water pushes along the platform's local -x and is scaled by the platform's speed
                // factor, so StopPlatform or ReduceSpeed also slows the drift.
                Vector3 waterSpeed = -Vector3.right * speedOnWater * Time.deltaTime * currentDescriptor.GetSpeed();
                moveDirection += currentPlatform.transform.rotation * waterSpeed;
            }
        }

        if (currentPlatform && currentPlatform.transform.position != previousPlatformPosition)
        {
            //Rotated
            Vector3 delta = currentPlatform.transform.position - previousPlatformPosition;
            // Carries the player by the platform's horizontal movement since last frame; vertical
            // change is left to gravity and collisions.
            delta.y = 0.0f;
            transform.Translate(delta);
            previousPlatformPosition = currentPlatform.transform.position;
        }

        if (currentTerrain == PlatformDescriptor.TerrainType.Quicksand || (currentTerrain == PlatformDescriptor.TerrainType.Water && cd.waterIsQuicksand))
        {
            // While an item status is set and dashes remain, the player sinks 0.025 units and
            // spins 8 degrees per frame. Once more than 0.5 units below the platform, the player
            // is cut loose as if on grass.
            if (GameLogic.current.GetCurrentItemStatus() != ItemDescriptor.UsableItem.None && quicksandDashes > 0)
            {
                //Time to free.
                transform.Translate(new Vector3(0, -0.025f, 0));
                character.transform.Rotate(new Vector3(0, 8, 0));
                if (currentPlatform && transform.position.y < currentPlatform.transform.position.y - 0.5f)
                {
                    currentPlatform = null;
                    quicksandDashes = 0;
                    currentTerrain = PlatformDescriptor.TerrainType.Grass;
                }
            }
            else {
                // No gravity while dashes remain, so the player stays where the dashes put it.
                if (quicksandDashes == 0)
                    moveDirection.y -= gravityEffect * Time.deltaTime;
            }
        }
        else {
            if (quicksandDashes == 0)
                moveDirection.y -= gravityEffect * Time.deltaTime;
        }

        // Move controller
        controller.Move(moveDirection);

        // Counts grid steps as (x + z) / 4 using whole units; each jump adds 4 to x or z, so it
        // rises by one per jump. For example, x 8 and z 12 give 5, and GameLogic frees resources
        // for each step gained.
        int newIteration = ((int)transform.position.z + (int)transform.position.x) / platformSize;
        if (newIteration > iteration)
        {
            if (GameLogic.current)
                GameLogic.current.FreeResources(newIteration - iteration);
            else
                Debug.LogError("Missing GameLogic instance!!");
            iteration = newIteration;
        }

        // A falling platform is not followed, so a collapsing platform doesn't drag the fall
        // threshold down with it.
        if (currentPlatform && !currentDescriptor.IsFalling())
            maxY = currentPlatform.transform.position.y;

        // 10 units below maxY means death; from 2 to 10 below while not flying counts as falling.
        // Because && binds tighter than ||, resurrecting alone also takes the falling branch,
        // which then skips the game-over sound.
        if (transform.position.y < maxY - 10.0f)
        {
            GameLogic.current.Death();
        }
        else if (transform.position.y < maxY - 2.0f && !flying || resurrecting)
        {
            if (!falling)
            {
                falling = true;
                // The screenshot is taken once, when a fall starts.
                Application.CaptureScreenshot(screenshotName);
                if (gameOverSound != null && !resurrecting)
                {
                    AudioCenter.PlayClipAtPoint(gameOverSound, transform.position);
                }
            }
            // While sliding, the ice timer is extended so the slide carries on past the edge.
            // Otherwise the platform is dropped and the model pitches 7 degrees per frame.
            if (iceTime > 0.0f)
            {
                iceTime += Time.deltaTime;
            }
            else {
                currentPlatform = null;
                currentTerrain = PlatformDescriptor.TerrainType.Grass;
                character.transform.Rotate(new Vector3(7, 0, 0));
            }
        }
    }

    /// <summary>
    /// Returns 1 for right, -1 for left and 0 otherwise, and a side touch overrides a key press in
    /// the same frame. A touch counts only if it starts above bottomSpace and more than 100 pixels
    /// from the screen centre, so the middle 200-pixel band gives no input.
    /// </summary>
    int GetInput()
    {
        int xInput = 0;
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            xInput = 1;
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            xInput = -1;
        }
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (Input.GetTouch(0).position.y > bottomSpace)
                    if (Input.GetTouch(0).position.x > Screen.width * 0.5f + 100)
                    {
                        xInput = 1;
                    }
                    else if (Input.GetTouch(0).position.x < (Screen.width * 0.5f) - 100)
                    {
                        xInput = -1;
                    }
            }
        }
        return xInput;
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (cd.breaksRocks)
        {
            // A rock piece is recognised by the RockBehaviour on its parent.
            if (hit.transform.parent != null && hit.transform.parent.GetComponent<RockBehaviour>() != null)
                hit.transform.parent.GetComponent<RockBehaviour>().Break();
        }

        // Hits whose move direction has both x and z components are ignored, so only single-axis
        // or vertical contacts count as standing on something.
        if (flying || resurrecting || (hit.moveDirection.x != 0 && hit.moveDirection.z != 0))
        {
            return;
        }

        if (falling)
        {
            falling = false;
            character.transform.localRotation = transform.localRotation;
        }
        if (hit.collider.gameObject != currentPlatform)
        {
            // Storing the new platform's position here keeps the carry step in Update from
            // treating the jump distance as platform movement.
            previousPlatformPosition = hit.collider.gameObject.transform.position;
            currentPlatform = hit.collider.gameObject;
        }
        PlatformDescriptor pd = hit.collider.GetComponentInParent<PlatformDescriptor>();
        if (pd)
        {
            if (pd.stoppable && cd.stopsPlatforms)
                pd.StopPlatform();
            currentTerrain = pd.terrain;
            currentDescriptor = pd;
            correctionEnabled = pd.correctionBehaviour == PlatformDescriptor.CorrectionBehaviour.Enable;
            // Platforms slowed to 0.5 or below never start breaking. A SomeCharacters platform
            // shakes with 0.4 extra seconds, but only for breaking characters; an Always platform
            // shakes with 0.1 fewer seconds unless the character is exempt.
            if (pd.GetSpeed() > 0.5f)
            {
                if (pd.breakType == PlatformDescriptor.BreakType.SomeCharacters && cd.breaksPlatforms)
                {
                    pd.Shake(0.4f);
                }
                else if (pd.breakType == PlatformDescriptor.BreakType.Always && !cd.doesntBreakPlatforms)
                {
                    pd.Shake(-0.1f);
                }
            }

            if (currentTerrain == PlatformDescriptor.TerrainType.Ice)
            {
                // Each ice contact refreshes a 0.2-second slide; Landing clears it on other
                // terrain.
                iceTime = 0.2f;
            }

            if (currentTerrain == PlatformDescriptor.TerrainType.Quicksand || (currentTerrain == PlatformDescriptor.TerrainType.Water && cd.waterIsQuicksand))
            {

                // Dashes are granted once per entry, only outside a jump and with an item status
                // set: 3 for quicksand and 2 for water that acts as quicksand. On entry the player
                // also sinks 0.3 units.
                if (quicksandDashes == 0 && jumpSecondsLeft <= 0 && GameLogic.current.GetCurrentItemStatus() != ItemDescriptor.UsableItem.None)
                {
                    //Hack
                    if (currentTerrain == PlatformDescriptor.TerrainType.Quicksand)
                        quicksandDashes = 3;
                    else
                        quicksandDashes = 2;
                    transform.Translate(Vector3.down * 0.3f);
                }
            }
            // Lava burns only when the player stands less than 0.5 above the platform's origin,
            // outside a jump and not already burning; Death follows 2 seconds later.
            if (!cd.inmuneToLava && currentTerrain == PlatformDescriptor.TerrainType.Lava && transform.position.y < pd.transform.position.y + 0.5f && jumpSecondsLeft <= 0 && burningTime <= 0.0f)
            {
                Application.CaptureScreenshot(screenshotName);
                burningTime = 2.0f;
                animator.SetBool("Melt", true);
                if (lavaSound)
                    AudioCenter.PlayClipAtPoint(lavaSound, transform.position);
                CreateParticles();
            }

            if (currentTerrain == PlatformDescriptor.TerrainType.NoTime)
            {
                // An active door blocks jumps while GameLogic prepares the next level. The
                // activation callback resumes the level and lifts the block 0.3 seconds later.
                DoorBehaviour db = currentDescriptor.GetComponent<DoorBehaviour>();
                if (db && db.IsActive())
                {
                    blocked = true;
                    GameLogic.current.PrepareNextLevel(db);
                    db.Activate(() => { 
						GameLogic.current.ResumeNextLevel(); 
						Invoke("Unblock", 0.3f);
					});
                }
            }
        }
    }

    /// <summary>
    /// Runs on the frame a jump's timer drops below zero.
    /// </summary>
    void Landing()
    {
        if (currentTerrain != PlatformDescriptor.TerrainType.Ice)
        {
            iceTime = 0.0f;
        }
        if (currentTerrain == PlatformDescriptor.TerrainType.Water || currentTerrain == PlatformDescriptor.TerrainType.Quicksand)
        {
            CreateParticles();
        }
        if (flying)
        {
            CheckPlatformsWhenFlying();
        }
        StepSound();
    }

    void StepSound()
    {
        if (currentDescriptor && currentDescriptor.stepFx)
            AudioCenter.PlayClipAtPoint(currentDescriptor.stepFx, transform.position);
    }

    void CheckPlatformsWhenFlying()
    {
        Ray ray = new Ray();
        ray.direction = Vector3.down;
        ray.origin = transform.position + Vector3.forward * platformSize;
        Physics.RaycastAll(ray, 10);
        RaycastHit hit;
        PlatformDescriptor pd = null;
        // Casts upward from 2 units below the cell one platform ahead along z, and failing that
        // along x. The platform found there sets maxY to its height plus its position, so a flight
        // climbs to meet it.
        if (Physics.Raycast(transform.position + Vector3.forward * platformSize + Vector3.down * 2, Vector3.up, out hit))
        {
            pd = hit.collider.GetComponentInParent<PlatformDescriptor>();
        }
        else if (Physics.Raycast(transform.position + Vector3.right * platformSize + Vector3.down * 2, Vector3.up, out hit))
        {
            pd = hit.collider.GetComponentInParent<PlatformDescriptor>();
        }

        if (pd)
        {
            maxY = pd.height + pd.transform.position.y;
        }

        // Looks straight down for a door under the flying player, the same door handling that a
        // landing gets in OnControllerColliderHit.
        if (Physics.Raycast(transform.position, Vector3.down, out hit))
        {
            pd = hit.collider.GetComponentInParent<PlatformDescriptor>();
            if (pd && pd.terrain == PlatformDescriptor.TerrainType.NoTime)
            {
                DoorBehaviour db = pd.GetComponent<DoorBehaviour>();
                if (db && db.IsActive())
                {
                    blocked = true;
                    GameLogic.current.PrepareNextLevel(db);
                    db.Activate(() => { 
						GameLogic.current.ResumeNextLevel(); 
						Invoke("Unblock", 0.3f);
					});
                }
            }
        }
    }

    public bool IsTimeStopped()
    {
        return currentTerrain == PlatformDescriptor.TerrainType.NoTime;
    }

    public int GetPlatformId()
    {
        if (currentDescriptor)
            return currentDescriptor.number;
        else
            return -1;
    }

    public int GetFlipFactor()
    {
        return cd.flipItemFactor;
    }

    public float GetSlowFactor()
    {
        return cd.slowItemFactor;
    }

    public float GetWingsFactor()
    {
        return cd.wingsItemFactor;
    }

    public int EnemyReductionFactor()
    {
        return cd.enemyProbabilityReduction;
    }

    public bool NextCoinIsDouble()
    {
        // Random.value lies in [0, 1], so a chance of 0.25 makes roughly one coin in four double.
        return cd.chanceOfDoubleCoins > 0 && Random.value < cd.chanceOfDoubleCoins;
    }

    /// <summary>
    /// Drops the current platform so maxY comes from the look-ahead raycasts rather than from the
    /// platform left behind.
    /// </summary>
    public void StartFlying()
    {
        flying = true;
        falling = false;
        currentPlatform = null;
        currentDescriptor = null;
        CheckPlatformsWhenFlying();
        wings.SetActive(true);
    }

    public void StopFlying()
    {
        flying = false;
        wings.SetActive(false);
    }

    /// <summary>
    /// Clears the melt and crash animations and starts the easing move toward spawnPoint that
    /// Update performs.
    /// </summary>
    public void ResurrectIn(Vector3 spawnPoint)
    {
        iceTime = 0;
        animator.SetBool("Melt", false);
        animator.SetBool("Crash", false);
        resurrecting = true;
        resurrectPoint = spawnPoint;
    }

    /// <summary>
    /// Reuses the burning countdown, so Death comes 3 seconds later while the crash animation
    /// plays.
    /// </summary>
    public void CrashByBlock()
    {
        Application.CaptureScreenshot(screenshotName);
        burningTime = 3.0f;
        animator.SetBool("Crash", true);
    }

    void CreateParticles()
    {
        // The particles are parented to GameLogic's object rather than the player, so they stay
        // where they were spawned.
        if (currentDescriptor.particles)
        {
            GameObject go = Instantiate(currentDescriptor.particles, transform.position, transform.localRotation);
            go.transform.parent = GameLogic.current.transform;
        }
    }

    /// <summary>
    /// Invoked 0.3 seconds after a door finishes; it lets jumps start again.
    /// </summary>
    void Unblock()
    {
        blocked = false;
    }
}
