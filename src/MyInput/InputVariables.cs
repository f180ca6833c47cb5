namespace MyInput
{
    //The different types of inputs we'll allow

    /// <summary>
    /// Actions that the player can do 
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// derived from joystick movements
        /// </summary>
        MOVE_RIGHT,

        /// <summary>
        /// derived from joystick movements
        /// </summary>
        MOVE_LEFT,

        /// <summary>
        /// derived from joystick movements
        /// </summary>
        MOVE_UP,

        /// <summary>
        /// derived from joystick movements
        /// </summary>
        MOVE_DOWN,

        /// <summary>
        /// derived from movement of dpad or 2nd joystick
        /// </summary>
        LOOK_RIGHT,

        /// <summary>
        /// derived from movement of dpad or 2nd joystick
        /// </summary>
        LOOK_LEFT,

        /// <summary>
        /// derived from movement of dpad or 2nd joystick
        /// </summary>
        LOOK_UP,

        /// <summary>
        /// derived from movement of dpad or 2nd joystick
        /// </summary>
        LOOK_DOWN,

        /// <summary>
        /// Player will shoot directed by the look* actions
        /// </summary>
        SHOOT,

        /// <summary>
        /// Player will block when possible
        /// </summary>
        BLOCK,

        /// <summary>
        /// player with jump when possible
        /// </summary>
        JUMP,

        /// <summary>
        /// activate pickup if they have one
        /// </summary>
        USE_PICKUP,

        /// <summary>
        /// player will charge appied attack while held down, will require a button that
        /// doesn't map to another action.
        /// </summary>
        CHARGE,

        /// <summary>
        /// start pressed
        /// </summary>
        START,

        /// <summary>
        /// Button that confirms a choice, like a menu selection
        /// </summary>
        CONFIRM,


        /// <summary>
        /// button that denotes cancelling a choice, or other userfriendly back button
        /// </summary>
        CANCEL,


        //Actions that haven't been mapped

        /// <summary>
        /// party and partner action  hands clap.
        /// </summary>
        TAUNT1,

        /// <summary>
        /// Revenge Ability, player will gain powerful ability while their is a living enemy
        /// </summary>
        TAUNT2,


        /// <summary>
        /// Represents no intended button down
        /// </summary>
        NO_ACTION
    };

    /// <summary>
    /// axii that are used in input
    /// </summary>
    public enum Axis
    {
        /// <summary>
        /// used to determin MOVE_RIGHT and MOVE_LEFT
        /// </summary>
        LSTICK_HORIZONTAL,

        /// <summary>
        /// used to determin MOVE_UP and MOVE_DOWN
        /// </summary>
        LSTICK_VERTICAL,

        /// <summary>
        /// used to determin LOOK_RIGHT and LOOK_LEFT
        /// </summary>
        RSTICK_HORIZONTAL,

        /// <summary>
        /// used to determin LOOK_UP and LOOK_DOWN
        /// </summary>
        RSTICK_VERTICAL,

        /// <summary>
        /// used to centralize this horizontal dpad axis
        /// </summary>
        DPAD_HORIZONTAL,

        /// <summary>
        /// used to centralize this vertical dpad axis
        /// </summary>
        DPAD_VERTICAL
    };
    /// <summary>
    /// Buttons that are used in input
    /// </summary>
    public enum Button
    {
        /// <summary>
        /// Start or P button
        /// </summary>
        START,

        /// <summary>
        /// stretch button, probably unmapped
        /// </summary>
        BACK,

        /// <summary>
        /// main button, the one on the bottom
        /// </summary>
        A,

        /// <summary>
        /// button on the right
        /// </summary>
        B,

        /// <summary>
        /// button on the left
        /// </summary>
        X,

        /// <summary>
        /// button on the top
        /// </summary>
        Y,

        /// <summary>
        /// lower trigger button
        /// </summary>
        LT,

        /// <summary>
        /// lower bumper button
        /// </summary>
        LB,

        /// <summary>
        /// upper trigger button
        /// </summary>
        RT,

        /// <summary>
        /// upper bumper button
        /// </summary>
        RB,

        /// <summary>
        /// up direction of left stick
        /// </summary>
        LSTICK_UP,

        /// <summary>
        /// down direction of left stick
        /// </summary>
        LSTICK_DOWN,

        /// <summary>
        /// left direction of left stick
        /// </summary>
        LSTICK_LEFT,

        /// <summary>
        /// right direction of left stick
        /// </summary>
        LSTICK_RIGHT,

        /// <summary>
        /// Pressing in the left stick
        /// </summary>
        LSTICK_PRESS,

        /// <summary>
        /// up direction of right stick
        /// </summary>
        RSTICK_UP,

        /// <summary>
        /// down direction of right stick
        /// </summary>
        RSTICK_DOWN,

        /// <summary>
        /// left direction of right stick
        /// </summary>
        RSTICK_LEFT,

        /// <summary>
        /// right direction of right stick
        /// </summary>
        RSTICK_RIGHT,


        /// <summary>
        /// Pressing in the right stick
        /// </summary>
        RSTICK_PRESS,

        /// <summary>
        /// up on the dpad
        /// </summary>
        DPAD_UP,

        /// <summary>
        /// down on the dpad
        /// </summary>
        DPAD_DOWN,

        /// <summary>
        /// left on the dpad
        /// </summary>
        DPAD_LEFT,

        /// <summary>
        /// right on the dpad
        /// </summary>
        DPAD_RIGHT
    };


    /// <summary>
    /// Where a player's input comes from: the keyboard or an XInput controller.
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// The trailing comma is legal in C# and adds no member.
        /// </summary>
        KEYBOARD, XINPUT,
    }
}
