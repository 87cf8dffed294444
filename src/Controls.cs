/*
 * Turns mouse, pointer, axis and button input into a cursor position in viewport space, and uses
 * that position to press, drag and drop buttons on the grid held by `buttons`. Each `Update`
 * resizes the cursor, then moves it by mouse, by axes or by an eased jump to a neighbouring cell.
 * It then handles confirm and back, presses made while the game is busy, and finally the
 * grab-and-release cycle. `grabbedButton` carries a drag across frames and is cleared when the
 * hold ends. `ActionCount` is spent on each drop or press.
 */
using UnityEngine;

public class Controls : MonoBehaviour
{

    /// <summary>
    /// True only on the frame the left mouse button or "Drag &amp; Press" goes down, while `BPress`
    /// stays true as long as either is held: grabbing uses the first and dragging uses the second.
    /// </summary>
    bool BPressed{
        get{
            return Input.GetMouseButtonDown(0) || Input.GetButtonDown("Drag & Press");
        } 
        }
    bool BPress{
        get{
            return Input.GetMouseButton(0) || Input.GetButton("Drag & Press");
        } 
        }
    bool BConfirm{
        get{
            return Input.GetButtonDown("Confirm");
        } 
        }
    bool BBack{
        get{
            return Input.GetButtonDown("Back");
        } 
        }
    bool BLeft{
        get{
            return Input.GetButtonDown("Left");
        } 
        }
    bool BRight{
        get{
            return Input.GetButtonDown("Right");
        } 
        }
    bool BUp{
        get{
            return Input.GetButtonDown("Up");
        } 
        }
    bool BDown{
        get{
            return Input.GetButtonDown("Down");
        } 
        }
    /// <summary>
    /// Set in `Awake`; the static `ReleaseButton` reaches the instance through it, so it only works
    /// after `Awake` has run.
    /// </summary>
    private static Controls thisobj;

    public Buttons buttons;

    public Transform cursor;
    Button grabbedButton;
    Vector2 origPos;
    /// <summary>
    /// When set, clicking a normal button presses it instead of picking it up.
    /// </summary>
    public static bool PressMode;
    /// <summary>
    /// Decremented on each drop and on each non-special press in `PressMode`; while
    /// `Controller.Busy` is set, grabbing is only allowed while this is above zero.
    /// </summary>
    public static int ActionCount;

    public Button confirmButton, backButton, leftButton, rightButton;

    Vector2 cursorPos;
    Camera cam;
    /// <summary>
    /// Counts down from 1 while the cursor eases from `sourceCursorPos` to `targetCursorPos`; at 0
    /// or below, the cursor follows input again.
    /// </summary>
    float cursorMoveLerp;
    Vector2 targetCursorPos, sourceCursorPos;

    void Awake(){
        thisobj = this;
        // Scales vertical axis movement so both axes move at the same pixel speed: at 1920/1080 ≈
        // 1.78, one second of full vertical input covers 1.78 viewport heights, which is 1920 px,
        // the same distance as one viewport width horizontally.
        screenRatio = (float)Screen.width/(float)Screen.height;
        Debug.Log(screenRatio);
        lastMousePos = Input.mousePosition;

        cam = GetComponent<Camera>();
    }

    /// <summary>
    /// Calls `Remove` on the held button and clears the reference, so the next `Update` skips the
    /// drop logic.
    /// </summary>
    public static void ReleaseButton(){
        if(thisobj.grabbedButton != null){
            thisobj.grabbedButton.Remove();
            thisobj.grabbedButton = null;
        }
    }

    float cursorSize;
    Vector3 lastMousePos;
    float screenRatio;
    void Update()
    {
        // Ramps between 0 and 1 at 10 per second, so the cursor reaches full size 0.1 s after a
        // press starts and shrinks back after release.
        cursorSize += Time.deltaTime * (BPress ? 10 : -10);
        cursorSize = Mathf.Clamp01(cursorSize);

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the scale runs from 0.02 when idle to 2.02 when held, so the cursor
            // almost vanishes without a touch; elsewhere it runs from 1 to 2.
            cursor.localScale = Vector3.one * (cursorSize + 0.01f) * 2;
        }
        else
        {
            cursor.localScale = Vector3.one * (cursorSize + 1);
        }

        if (cursorMoveLerp <= 0)
        {
            // The mouse only sets the position on frames where it actually moved, so a still mouse
            // does not override axis movement.
            if (Input.mousePosition != lastMousePos)
            {
                cursorPos = cam.ScreenToViewportPoint(Input.mousePosition);
            }
            else
            {
                cursorPos += new Vector2(Input.GetAxis("Horizontal") * Time.deltaTime, Input.GetAxis("Vertical") * Time.deltaTime * screenRatio);
                cursorPos = new Vector2(Mathf.Clamp01(cursorPos.x), Mathf.Clamp01(cursorPos.y));
            }
            lastMousePos = Input.mousePosition;
        }
        else
        {
            // At 12 per second the ease lasts about 1/12 s; `Clamp01` stops the lerp from
            // overshooting once the counter drops below 0.
            cursorMoveLerp -= Time.deltaTime * 12;
            cursorPos = Vector2.Lerp(sourceCursorPos, targetCursorPos, Mathf.Clamp01(1 - cursorMoveLerp));
        }

        // Fits the cursor's world position from the previous frame, before it is moved below, so
        // directional steps start from the cell where the cursor was last drawn.
        Vector2 selectedButtonIndex = buttons.Fit(cursor.transform.position);
        cursor.transform.position = cam.ViewportToWorldPoint(cursorPos);
        cursor.transform.position = new Vector3(cursor.transform.position.x, cursor.transform.position.y, -9);

        //Handle movement
        bool directionMove = false;
        // In these modes the directions step the selected cell, and up subtracts from y. In other
        // modes, left and right press the assigned buttons, and up and down send special functions
        // to `Controller`.
        if (Controller.mode == Controller.GameMode.InGame || Controller.mode == Controller.GameMode.Typing)
        {
            if (BLeft)
            {
                directionMove = true;
                selectedButtonIndex += new Vector2(-1, 0);
            }
            if (BRight)
            {
                directionMove = true;
                selectedButtonIndex += new Vector2(1, 0);
            }
            if (BUp)
            {
                directionMove = true;
                selectedButtonIndex += new Vector2(0, -1);
            }
            if (BDown)
            {
                directionMove = true;
                selectedButtonIndex += new Vector2(0, 1);
            }
        }
        else
        {
            if (BLeft)
            {
                leftButton.Press();
            }
            if (BRight)
            {
                rightButton.Press();
            }
            if (BUp)
            {
                Controller.SpecialButton(Calculator.Function.special_up);
            }
            if (BDown)
            {
                Controller.SpecialButton(Calculator.Function.special_down);
            }
        }
        // Keeps the cell inside the grid: pressing Left at column 0 gives -1, which clamps back to
        // 0, so the cursor eases onto the same cell.
        selectedButtonIndex = new Vector2(Mathf.Clamp(selectedButtonIndex.x, 0, Buttons.wButtons - 1), Mathf.Clamp(selectedButtonIndex.y, 0, Buttons.hButtons - 1));

        //Animate the cursor
        if (directionMove)
        {
            sourceCursorPos = cursorPos;
            targetCursorPos = cam.WorldToViewportPoint(buttons.Pos(selectedButtonIndex));
            cursorMoveLerp = 1;
        }

        if(BConfirm){
            confirmButton.Press();
        }
        if(BBack){
            backButton.Press();
        }

        //Speed buttons while the game is busy
        if (Controller.Busy && ActionCount <= 0 && Controller.mode == Controller.GameMode.InGame && BPressed)
        {
            grabbedButton = Grab(cursorPos);
            if (grabbedButton != null)
            {
                if (grabbedButton.func == Calculator.Function.special_left ||
                    grabbedButton.func == Calculator.Function.special_right)
                {
                    grabbedButton.Press();
                }
            }

            grabbedButton = null;
        }

        //Grabbing the button to move
        if (grabbedButton == null)
        {
            // Picking up needs the game to be idle or actions to remain, and also needs
            // `buttons.buttonsMoved` to be true.
            if (!Controller.Busy || ActionCount > 0)
            {
                if (buttons.buttonsMoved) 
                {
                    if (BPressed)
                    { //Grab a button
                        grabbedButton = Grab(cursorPos);
                        if (grabbedButton != null)
                        {
                            // Special buttons, and all buttons in `PressMode`, fire on click, and
                            // only non-special presses cost an action. Otherwise `origPos` is
                            // stored as the swap target for the drop.
                            if (grabbedButton.Special || PressMode)
                            {
                                grabbedButton.Press();
                                if (!grabbedButton.Special)
                                {
                                    ActionCount--;
                                }
                                grabbedButton = null;
                            }
                            else
                            {
                                origPos = grabbedButton.transform.position;
                                buttons.GrabButton(grabbedButton);
                                grabbedButton.Grabbed = true;
                            }
                        }

                    }
                    // In level editing, Delete removes the button in the cell under the cursor.
                    if (Controller.LevelEditing)
                    {
                        if (Input.GetKeyDown(KeyCode.Delete))
                        {
                            buttons.RemoveButton(buttons.Fit(cam.ViewportToWorldPoint(cursorPos)));
                        }
                    }
                }
            }
        }

        if (grabbedButton != null)
        {
            // While held, the button follows the cursor at its own z, and the cell under it is
            // highlighted.
            if (BPress)
            {
                Vector3 worldPos = cam.ViewportToWorldPoint(cursorPos);
                buttons.highlightCoordinates = buttons.Fit(worldPos);
                grabbedButton.transform.position = new Vector3(worldPos.x, worldPos.y, grabbedButton.transform.position.z);
            }
            else
            {
                // On release, an empty cell simply takes the button. An occupied cell sends its
                // occupant to the grabbed button's original cell. If that slot holds null anyway,
                // the button animates back to `origPos`. In every case the highlight resets to
                // (-1,-1) and one action is spent.
                Vector3 worldPos = cam.ViewportToWorldPoint(cursorPos);
                grabbedButton.Grabbed = false;
                if (buttons.Empty(buttons.Fit(worldPos)))
                {
                    grabbedButton.AnimTo(buttons.Pos(buttons.Fit(worldPos)));
                }
                else
                {
                    Vector2 otherIndex = buttons.Fit(worldPos);
                    Button otherButton = buttons.buttons[(int)otherIndex.x,(int)otherIndex.y];
                    if (otherButton != null)
                    {
                        buttons.MoveButton(buttons.Fit(worldPos), buttons.Fit(origPos), false);
                        buttons.PlaceButton(otherButton);
                        grabbedButton.AnimTo(buttons.Pos(buttons.Fit(worldPos)));

                    }
                    else
                        grabbedButton.AnimTo(origPos);
                }

                buttons.PlaceButton(grabbedButton);
                buttons.highlightCoordinates = Vector2.one * -1;
                grabbedButton = null;
                ActionCount--;
            }
        }
    }

    //Raycast a button out of the scene
    Button Grab(Vector2 pos)
    {
        // Casts from the camera through the viewport point with unlimited range against layer mask
        // 256, returning the hit collider's `Button` or null.
        Ray r = cam.ViewportPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(r, out hit, float.MaxValue, 256))
        {
            return hit.collider.GetComponent<Button>();
        }
        return null;
    }
}
