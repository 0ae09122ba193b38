/*
 * Moves the penguin across a map of Nivel level markers. SetDestiny decides how to reach a tapped
 * level. A level in the same group (special or not) and within one row of the current one is
 * reached by walking marker to marker through GetNextLevel and GetPreviousLevel. Any other level
 * is reached by a dive: the penguin sinks along its heading for one second, reappears
 * RECOVERY_DISTANCE short of the target and rises onto it. Update drives whichever movement is
 * active. The destination marker is highlighted by setting its material's _Metallic to 1 and the
 * previous one to 0. Arrival opens the level's info panel.
 */
using UnityEngine;

public class PinguMapa : MonoBehaviour {

    public enum DivingState
    {
        Nothing,
        GoingIntoWater,
        GoingOutWater
    }

    private const bool autoShowLevel = true;
    private const int JUMPING_DISTANCE = 8;
    private const int JUMPING_SPEED = 5;
    private const int RECOVERY_DISTANCE = 13;
    /// <summary>
    /// Levels are numbered from 1, five per row, so row = (num - 1) / 5: levels 1–5 are row 0 and
    /// level 6 is row 1.
    /// </summary>
    private const int LEVELS_IN_A_ROW = 5;

    private Transform myTransform;
    private int speed = 14;
    private float yPos;
    private Animator myAnimator;
    private ParticleSystem mySnowParticles;
    private EllipsoidParticleEmitter myWaterSplash;
    private float yWater;

    public InterfaceMapLevels interfaceMapLevels;
    public AudioSource splashSound;
    public AudioSource stepsSound;

    private Nivel currentLevel;
    private Nivel myPreviousLevel;
    private Nivel myNextLevel;

    private Nivel nextLevelToGoWalking, nextLevelToGoDiving;

    private int finalLevelToGo;
    private Vector3 placeToGoNowWalking;

    private bool onTheWay = false;

    private Vector3 placeToGoNowDiving;
    private bool divingValuesSet = false;
    private Nivel nextLevelToGoAfterDiving;

    private DivingState divingState;
    private Vector3 divingDir;
    private float timer;
    private Vector3 origin;

    private MeshRenderer meshFinalLevelToGo;
    /// <summary>
    /// _Metallic value that marks the current destination; SetDestiny also reads it to spot a
    /// second tap on the already chosen destination.
    /// </summary>
    private float metallicValueFinalLevelToGo = 1f;

    // Use this for initialization
    void Awake () {
        myTransform = GetComponent<Transform>();
        yPos = myTransform.position.y;
        myAnimator = GetComponent<Animator>();
        mySnowParticles = GetComponentInChildren<ParticleSystem>();
        myWaterSplash = GetComponentInChildren<EllipsoidParticleEmitter>();
        yWater = GameObject.FindGameObjectWithTag("Water").GetComponent<Transform>().position.y;
        yWater -= .6f;
    }

    void Start()
    {

        // Starts on the last level played, as stored in StaticData.
        currentLevel = Nivel.GetLevelFromList(StaticData.OptionsData.lastLevelPlayedNum, 
            StaticData.OptionsData.lastLevelPlayedWasSpecial);

        finalLevelToGo = currentLevel.GetLevelNum();

        myPreviousLevel = currentLevel.GetPreviousLevel();
        myNextLevel = currentLevel.GetNextLevel();

        meshFinalLevelToGo = currentLevel.GetComponentInChildren<MeshRenderer>();
        meshFinalLevelToGo.material.SetFloat("_Metallic", metallicValueFinalLevelToGo);

        mySnowParticles.Stop();

        myTransform.position = new Vector3(currentLevel.transform.position.x, yPos, currentLevel.transform.position.z);

        //Camera
        Transform cameraTransform = GameObject.FindGameObjectWithTag("MainCamera").transform;
        if (currentLevel.SpecialLevel)
        {
            // For special levels the camera x is set to special level 1's x plus the distance
            // between normal levels 1 and 3.
            cameraTransform.position = new Vector3(Nivel.GetLevelFromList(1, true).transform.position.x + (Nivel.GetLevelFromList(3, false).transform.position.x - Nivel.GetLevelFromList(1, false).transform.position.x), cameraTransform.position.y, cameraTransform.position.z);
        }

        // Scrolls the camera so the current row shows. Level 17 gives 16 / 5 = 3, plus one is 4.
        // That is two rows past 2, so the camera moves back 2 × SeparationRows in z (24 with
        // TouchOnMap's 12).
        int levelRow = (currentLevel.GetLevelNum() - 1) / LEVELS_IN_A_ROW;
        levelRow++;
        if (levelRow > 2)
        {
            int rowSubtract = levelRow - 2;
            int cameraRowDistance = GameObject.FindGameObjectWithTag("Scripts").GetComponent<TouchOnMap>().SeparationRows;
            cameraTransform.position -= new Vector3(0, 0, rowSubtract * cameraRowDistance);
        }
    }


    private void Update()
    {
        //Esta en el camino
        if (onTheWay)
        {
            // At 14 units per second; MoveTowards returns the target exactly once it is within a
            // step, so the equality test below does trigger.
            float step = speed * Time.deltaTime;

            myTransform.position = Vector3.MoveTowards(myTransform.position, placeToGoNowWalking, step);
            if (myTransform.position == placeToGoNowWalking)
            {
                // A far tap during a walk sets divingState while onTheWay stays true. The walk
                // then stops at this marker, and the dive branch starts from here on the next
                // frame.
                currentLevel = nextLevelToGoWalking;
                myPreviousLevel = currentLevel.GetPreviousLevel();
                myNextLevel = currentLevel.GetNextLevel();

                //Si es el ultimo
                if (finalLevelToGo == currentLevel.GetLevelNum() || divingState != DivingState.Nothing)
                {
                    stepsSound.Stop();
                    onTheWay = false;
                    myAnimator.SetBool("Andando", false);
                    myTransform.eulerAngles = new Vector3(0, 180, 0);//Se queda mirando a la pantalla
                    mySnowParticles.Stop();

                    // The info panel opens only when this marker was the destination, not when
                    // handing over to a dive.
                    if(finalLevelToGo == currentLevel.GetLevelNum())
                        ShowLevelInfo(currentLevel);
                }

                //Si no es el ultimo
                else
                {
                    // While a dive is pending the walk stops here instead of continuing.
                    if(divingState == DivingState.Nothing)
                        MoveToNextLevel();
                }
            }
        }
        else if(divingState != DivingState.Nothing)
        {
            // Target, facing and velocity are set once per dive and cleared again on arrival.
            if (!divingValuesSet)
            {
                placeToGoNowDiving = nextLevelToGoDiving.GetComponent<Transform>().position;

                myAnimator.SetBool("Saltando", true);

                //Rotar pinguino
                Vector3 relativePos = placeToGoNowDiving - myTransform.position;
                relativePos.Normalize();
                myTransform.forward = new Vector3(relativePos.x,0,relativePos.z);

                // The flat heading is scaled to length 8 and paired with a sink rate of 5 units
                // per second.
                relativePos *= JUMPING_DISTANCE;
                divingDir = new Vector3(relativePos.x, -JUMPING_SPEED, relativePos.z);

                divingValuesSet = true;
            }

            // timer counts seconds within the current dive phase and is reset between phases.
            timer += Time.deltaTime;

            switch(divingState)
            {
                case DivingState.GoingIntoWater:
                    //Mover para abajo y hacia el otro nivel
                    myTransform.position += divingDir * Time.deltaTime;

                    // The splash starts once the penguin drops below yWater, with sound only if
                    // mapEffects is on.
                    if (!myWaterSplash.emit)
                    {
                        if(myTransform.position.y < yWater)
                        {
                            myWaterSplash.emit = true;
                            if (StaticData.OptionsData.mapEffects)
                                splashSound.Play();
                        }
                    }
                    //Cuando llegue abajo direction = arriba y empieza a subir
                    if (timer >= 1)
                    {
                        // The splash emitter is raised one unit while rising and lowered again
                        // when the splash stops.
                        myWaterSplash.GetComponent<Transform>().localPosition += transform.up;

                        divingDir = new Vector3(divingDir.x, JUMPING_SPEED, divingDir.z);
                        divingState = DivingState.GoingOutWater;
                        timer = 0;
                        // After one second the vertical speed flips to +5. The penguin jumps
                        // horizontally to 13 units short of the target along its heading, keeping
                        // its depth, and origin becomes the start of the rise.
                        myTransform.position = new Vector3(placeToGoNowDiving.x - (divingDir.normalized.x * RECOVERY_DISTANCE), myTransform.position.y, placeToGoNowDiving.z - (divingDir.normalized.z * RECOVERY_DISTANCE));
                        origin = myTransform.position;
                    }

                    break;

                case DivingState.GoingOutWater:
                    // timer is the lerp factor, so the rise lasts one second and the position
                    // equals the target exactly once timer reaches 1, since Lerp clamps it.
                    myTransform.position = Vector3.Lerp(origin, new Vector3(placeToGoNowDiving.x, yPos, placeToGoNowDiving.z), timer);


                    if (myWaterSplash.emit)
                    {
                        // The splash stops when the penguin climbs above yWater - 1.1, undoing the
                        // emitter offset.
                        if(myTransform.position.y > yWater - 1.1f )
                        {
                            myWaterSplash.emit = false;
                            myWaterSplash.GetComponent<Transform>().localPosition -= transform.up;
                            if(StaticData.OptionsData.mapEffects)
                                splashSound.Play();
                        }
                    }

                    // The jump animation ends 0.4 s into the rise.
                    if (timer >= .4f)
                    {
                        myAnimator.SetBool("Saltando", false);
                    }
                        

                    if (myTransform.position == new Vector3(placeToGoNowDiving.x, yPos, placeToGoNowDiving.z))
                    {
                        divingState = DivingState.Nothing;
                        timer = 0;
                        myTransform.eulerAngles = new Vector3(0, 180, 0);//Se queda mirando a la pantalla

                        currentLevel = nextLevelToGoDiving;
                        myPreviousLevel = currentLevel.GetPreviousLevel();
                        myNextLevel = currentLevel.GetNextLevel();

                        divingValuesSet = false;

                        // A level tapped during the dive is resumed with touchInput false, which
                        // skips the teleport shortcut.
                        if (nextLevelToGoAfterDiving)
                        {
                            SetDestiny(nextLevelToGoAfterDiving, false);
                            nextLevelToGoAfterDiving = null;
                        }
                        else
                        {
                            ShowLevelInfo(currentLevel);
                        }
                    }

                    break;
            }
        }
    }


    //---------------------------------- PUBLIC METHODS ------------------------------------------
    public void SetDestiny(Nivel level, bool touchInput = true)
    {
        // Locked levels ignore taps.
        if (!level.IsUnlocked())
        {
            return;
        }

        //Si das en el mismo nivel donde estas (que no hay animaciones en marcha)
        if (currentLevel == level && !onTheWay && divingState == DivingState.Nothing)
        {
            ShowLevelInfo(level);
            return;
        }

        MeshRenderer newFinalMesh = level.GetComponentInChildren<MeshRenderer>();

        // A second tap on the level already marked as destination, while not standing on it, skips
        // all animation. The penguin is placed there, walk and dive state are reset, and the
        // splash offset is undone if it was rising.
        if (currentLevel != level && newFinalMesh.material.GetFloat("_Metallic") == metallicValueFinalLevelToGo && touchInput)
        {
            myAnimator.SetTrigger("ForceIdle");
            mySnowParticles.Stop();
            if (myWaterSplash.emit)
            {
                myWaterSplash.emit = false;
                if (divingState == DivingState.GoingOutWater)
                    myWaterSplash.GetComponent<Transform>().localPosition -= transform.up;
            }

            myTransform.position = new Vector3(level.transform.position.x, yPos, level.transform.position.z);
            myTransform.eulerAngles = new Vector3(0, 180, 0);//Se queda mirando a la pantalla

            currentLevel = level;
            myPreviousLevel = currentLevel.GetPreviousLevel();
            myNextLevel = currentLevel.GetNextLevel();

            stepsSound.Stop();
            onTheWay = false;
            myAnimator.SetBool("Andando", false);

            divingState = DivingState.Nothing;
            timer = 0;
            divingValuesSet = false;
            nextLevelToGoAfterDiving = null;
            myAnimator.SetBool("Saltando", false);

            ShowLevelInfo(level);
            return;
        }

        // Moves the highlight from the old destination to the new one.
        meshFinalLevelToGo.material.SetFloat("_Metallic", 0);
        meshFinalLevelToGo = newFinalMesh;
        meshFinalLevelToGo.material.SetFloat("_Metallic", metallicValueFinalLevelToGo);

        //Si la animacion de sumergirse no ha acabado se guarda el nivel para despues
        if (divingState != DivingState.Nothing)
        {
            // During a dive the tap is only stored; a later tap replaces it.
            nextLevelToGoAfterDiving = level;
            return;
        }

        finalLevelToGo = level.GetLevelNum();


        // Nearby level: walk there. The steps sound starts only if not already walking, and
        // MoveToNextLevel recomputes the next marker from currentLevel.
        if (isOneRowClose(level))
        {
            if (!onTheWay)
            {
                onTheWay = true;
                if(StaticData.OptionsData.mapEffects)
                    stepsSound.Play();
            }

            MoveToNextLevel();
        }

        else
        {
            // Far level: dive there. Update starts the dive once any walk in progress reaches a
            // marker.
            nextLevelToGoDiving = level;
            divingState = DivingState.GoingIntoWater;
        }
    }

    /// <summary>
    /// False across the special and normal groups; otherwise rows may differ by at most one. Levels
    /// 3 and 8 are rows 0 and 1, so true; levels 3 and 13 are rows 0 and 2, so false.
    /// </summary>
    private bool isOneRowClose(Nivel otherLevel)
    {
        if (currentLevel.SpecialLevel != otherLevel.SpecialLevel)
            return false;

        int currentRow = (currentLevel.GetLevelNum() - 1) / LEVELS_IN_A_ROW;
        int otherRow = (otherLevel.GetLevelNum() - 1) / LEVELS_IN_A_ROW;
        if (Mathf.Abs(currentRow - otherRow) <= 1)//Si estan seguidos
        {
            return true;
        }

        return false;
    }

    //---------------------------------- PRIVATE METHODS ------------------------------------------
    private void MoveToNextLevel()
    {
        // Walks one marker at a time in number order toward finalLevelToGo, so going from 4 to 7
        // passes 5 and 6.
        if (finalLevelToGo > currentLevel.GetLevelNum())
        {
            nextLevelToGoWalking = myNextLevel;
            myPreviousLevel = currentLevel;
        }
        else if (finalLevelToGo < currentLevel.GetLevelNum())
        {
            nextLevelToGoWalking = myPreviousLevel;
            myNextLevel = currentLevel;
        }
        else
        {
            // Equal numbers target the current marker itself.
            nextLevelToGoWalking = currentLevel;
        }

        var nextLevelComponent = nextLevelToGoWalking.GetComponent<Transform>();
        // The walk target keeps the penguin's current height.
        placeToGoNowWalking = new Vector3(nextLevelComponent.position.x, myTransform.position.y, nextLevelComponent.position.z);

        ManageAnimation();
    }

    /// <summary>
    /// Faces the axis that differs, testing x before z, so a diagonal move always turns sideways
    /// (90 or 270).
    /// </summary>
    private void ManageAnimation()
    {
        //Rotar posicion
        if (placeToGoNowWalking.x > myTransform.position.x)//derecha
        {
            myTransform.eulerAngles = new Vector3(0, 90, 0);
        }
        else if (placeToGoNowWalking.x < myTransform.position.x)//izquierda
        {
            myTransform.eulerAngles = new Vector3(0, 270, 0);
        }
        else if (placeToGoNowWalking.z < myTransform.position.z)//atras
        {
            myTransform.eulerAngles = new Vector3(0, 180, 0);
        }
        else if (placeToGoNowWalking.z > myTransform.position.z)//adelante
        {
            myTransform.eulerAngles = new Vector3(0, 0, 0);
        }


        myAnimator.SetBool("Andando", true);
        mySnowParticles.Play();
    }

    private void ShowLevelInfo(Nivel level)
    {
        interfaceMapLevels.ShowLevelInfoPanel(level);
    }

    /// <summary>
    /// Returns the level the current movement leads to next: the walk's next marker, the dive
    /// target, or else the current level.
    /// </summary>
    public Nivel GetCurrentLevelBeforeNextDiving()
    {
        Nivel ret = currentLevel;//Cuando lo llamen sera justo despues de acabar un nado o una caminada
        if (onTheWay)
        {
            ret = nextLevelToGoWalking;
        }
        else if(divingState != DivingState.Nothing)
        {
            ret = nextLevelToGoDiving;
        }
        return ret;
    }

    public DivingState GetDivingState()
    {
        return divingState;
    }
}
