/*
 * Handles single-finger input on the map. A touch that starts on a "Nivel" collider greys that
 * level, and lifting the finger on it sends the penguin there through PinguMapa.SetDestiny. A
 * touch that starts on nothing, or slides off the level, drags the camera along z, and a quick
 * release flings it through its rigidbody. Camera z is kept between initialZ and finalZ, which
 * depend on the row count. Any of the three pause flags stops touch handling, while the clamp
 * still runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchOnMap : MonoBehaviour {

    private bool pause;
    private bool pause2;
    private bool pause3;
    private GameObject focusObj;
    private bool moveCamera;
    private new Camera camera;
    private Transform cameraTransform;
    private Rigidbody cameraRigidbody;
    private Vector2 oldTouchPosition;
    private float speedOnLastFrame;
    private int numRows;
    /// <summary>
    /// World spacing between level rows along z, also read by PinguMapa to place the camera.
    /// </summary>
    int separationRows = 12;
    private float initialZ;
    private float finalZ;

    public Text auxiliarText;
    private MeshRenderer nivelMesh;
    private Color onTouchColor = Color.gray;

    private PinguMapa pinguMap;
    private MapBehaviours mapBehaviours;

    private Transform specialZone;



	void Awake ()
    {

        camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        cameraTransform = camera.GetComponent<Transform>();
        cameraRigidbody = camera.GetComponent<Rigidbody>();

        initialZ = cameraTransform.position.z;

        pinguMap = GameObject.FindGameObjectWithTag("Player").GetComponent<PinguMapa>();

        specialZone = GetComponent<MapBehaviours>().SpecialZone;
        mapBehaviours = GetComponent<MapBehaviours>();
	}

    void Start()
    {
        numRows = Nivel.GetTotalNumOfRows(StaticData.OptionsData.lastLevelPlayedWasSpecial);
        // With 7 rows the lower bound is initialZ - 4 × 12 = initialZ - 48.
        finalZ = initialZ - (numRows-3) * separationRows;
    }



    void Update(){

        // While a fling coasts, the camera is clamped every frame; hitting a bound also zeroes its
        // velocity.
        if(cameraRigidbody.velocity != Vector3.zero)
        {
            cameraTransform.position = RestrictCameraZ(cameraTransform.position);
        }

        if (!pause && !pause2 && !pause3)
        {

            if (Input.touchCount>0)
            {
                //Si das en un objeto
                if(Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    // A new touch stops a coasting camera.
                    cameraRigidbody.velocity = Vector3.zero;

                    // Clears the grey highlight left by a previous touch.
                    if (focusObj != null)
                    {
                        nivelMesh.material.color = Color.white;
                    }

                    focusObj = null;

                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position); // Create new ray from mainCamera through mouse

                    RaycastHit hit;
                    // A hit on anything not tagged "Nivel" does nothing; only a ray that hits no
                    // collider starts a drag.
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                    {
                        if(hit.collider.tag == "Nivel")
                        {
                            focusObj = hit.collider.gameObject;
                            nivelMesh = focusObj.GetComponentInChildren<MeshRenderer>();
                            nivelMesh.material.color = onTouchColor;
                        }

                    }
                    else
                    {
                        StartMovingCamera();
                    }
                    
                        
                }

                //Si arrastra sobre el nivel
                else if (focusObj && Input.GetTouch(0).phase == TouchPhase.Moved)
                {

                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position); // Create new ray from mainCamera through mouse

                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                    {
                        // Sliding off the touched level cancels the selection and turns the
                        // gesture into a camera drag.
                        if(hit.collider.gameObject == focusObj)
                        {
                            nivelMesh.material.color = onTouchColor;
                        }
                        else
                        {
                            nivelMesh.material.color = Color.white;
                            StartMovingCamera();
                        }
                    }
                    else
                    {
                        nivelMesh.material.color = Color.white;
                        StartMovingCamera();
                    }
                    
                }


                //Si levantas el dedo sobre un nivel, el pinguino va hacia el
                else if (focusObj && Input.GetTouch(0).phase == TouchPhase.Ended)
                {

                    // Lifting the finger on the still-selected level sends the penguin there and
                    // clears the selection.
                    mapBehaviours.PlayPopSound();
                    nivelMesh.material.color = Color.white;
                    pinguMap.SetDestiny(focusObj.GetComponent<Nivel>());
                    focusObj = null;
                }


                //Si mueves la camara pones la velocidad a 0 y el focusObj a null
                else if(moveCamera && Input.touchCount > 0)
                {
                    // Camera drag, reached only after StartMovingCamera has cleared focusObj.
                    if(Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // Only the vertical touch coordinate is used, so dragging moves the camera
                        // along one axis.
                        Vector2 touchPosition = new Vector2(0, Input.GetTouch(0).position.y);
                        Vector3 moveCameraPosition;
                        moveCameraPosition = new Vector3(cameraTransform.position.x, cameraTransform.position.y, cameraTransform.position.z);
                        // orthographicSize × 2 / pixelHeight is world height per pixel. With size
                        // 10 and 1000 px that is 0.02, so a 50 px drag moves one unit along the
                        // camera's own axes.
                        moveCameraPosition += cameraTransform.TransformDirection((oldTouchPosition - touchPosition) * camera.orthographicSize / camera.pixelHeight * 2f);

                        Vector3 restrictedCameraPosition = RestrictCameraZ(moveCameraPosition);
                        // A move that would cross a bound is dropped entirely instead of being
                        // clamped.
                        if (moveCameraPosition == restrictedCameraPosition)
                        {
                            cameraTransform.position = restrictedCameraPosition;

                            // oldTouchPosition advances only when a move is applied. The loops
                            // below then step along the camera's forward axis by whole units until
                            // its height is within 24.5–25.5.
                            oldTouchPosition = touchPosition;

                            //Que la camara este a la altura correcta
                            while (cameraTransform.position.y < 24.5f)
                                cameraTransform.position -= cameraTransform.forward;

                            while (cameraTransform.position.y > 25.5f)
                                cameraTransform.position += cameraTransform.forward;



                            // Fling speed is the negated vertical delta per second times 0.03; 20
                            // px in 0.02 s gives -1000 × 0.03 = -30.
                            speedOnLastFrame = -Input.GetTouch(0).deltaPosition.y / Input.GetTouch(0).deltaTime;
                            speedOnLastFrame *= 0.03f;
                        }



                    }


                    else if(Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // Only speeds between 10 and 10000 in magnitude start a fling, which moves
                        // the rigidbody along world z.
                        if(Mathf.Abs(speedOnLastFrame) > 10 && Mathf.Abs(speedOnLastFrame) < 10000)
                            cameraRigidbody.velocity = new Vector3(0, 0, speedOnLastFrame);

                        moveCamera = false;
                    }


                }
            }

        }

    }


    /// <summary>
    /// Reads touch 0, so it must only be called while a touch exists.
    /// </summary>
    private void StartMovingCamera()
    {
        focusObj = null;
        moveCamera = true;

        oldTouchPosition = new Vector2(0, Input.GetTouch(0).position.y);
        speedOnLastFrame = 0;
    }


    /// <summary>
    /// A z beyond either bound is set to that bound, y is reset to 25 and any fling velocity is
    /// dropped.
    /// </summary>
    private Vector3 RestrictCameraZ(Vector3 camaraPosition)
    {
        ////MAX
        if (camaraPosition.z > initialZ)
        {
            cameraRigidbody.velocity = Vector3.zero;
            camaraPosition = new Vector3(camaraPosition.x, 25, initialZ);
        }
        else if (camaraPosition.z < finalZ)
        {
            cameraRigidbody.velocity = Vector3.zero;
            camaraPosition = new Vector3(camaraPosition.x, 25, finalZ);
        }
        return camaraPosition;
    }
    
    /// <summary>
    /// Write-only flags; touch handling runs only while all three are false.
    /// </summary>
    public bool Pause
    {
        set { pause = value; }
    }

    public bool Pause2
    {
        set { pause2 = value; }
    }

    public bool Pause3
    {
        set { pause3 = value; }
    }

    public int SeparationRows
    {
        get { return separationRows; }
    }

    /// <summary>
    /// Each call shifts initialZ by the special zone's z, adding it for true and subtracting it for
    /// false, so calls must alternate to keep the bounds right.
    /// </summary>
    public void UpdateInitialAndFinalZ(bool specialsLevels)
    {
        if (specialsLevels)
        {
            initialZ += specialZone.position.z;
            numRows = Nivel.GetTotalNumOfRows(true);
            finalZ = initialZ - (numRows - 3) * separationRows;
        }
        else
        {
            initialZ -= specialZone.position.z;
            numRows = Nivel.GetTotalNumOfRows(false);
            finalZ = initialZ - (numRows - 3) * separationRows;
        }
    }
}
