namespace FaceGym
{
    public enum StageIndex { Demo, FaceballPool, Game, FinalScore }

    public enum Difficulty { Beginner, Standard, Maniac }

    /// <summary>Keys of PropertyManager.Colors; Available reads as on and Disabled as off.</summary>
    public enum ColorIndex { Available, Disabled, Warning, LightBulb }

    public enum ControllerTextType { Menu, Grip, Trigger, All }

    /// <summary>In the order of InputManager's serialized list.</summary>
    public enum InputType { MenuClick, GripClick, TriggerClick, TouchpadClick }

    public enum KeyType { None, PressDown, PressUp, Press }

    public enum TouchpadDirection { None, Mid, Up, Down, Left, Right }

    /// <summary>In the order of HandHeldItemManager's serialized list.</summary>
    public enum HandHeldItemIdx { EyeBoundVisualizer, HandHeldMirror, LipRenderTexture, SwitchAvatar, DifficultySetting }

    public enum MyEyeIndex { None, Left, Right, Both }

    /// <summary>Also the index into AvatarManager's eye-lid maps.</summary>
    public enum MyEyeDirection { Forward, Blink, Up, Down, Left, Right }

    /// <summary>Every blend shape an avatar can take: the tracker's eye shapes, then its lip shapes.</summary>
    public enum MyShape
    {
        Eye_Left_Blink, Eye_Left_Wide, Eye_Left_Right, Eye_Left_Left, Eye_Left_Up, Eye_Left_Down,
        Eye_Right_Blink, Eye_Right_Wide, Eye_Right_Right, Eye_Right_Left, Eye_Right_Up, Eye_Right_Down,
        Eye_Frown, Eye_Left_Squeeze, Eye_Right_Squeeze,
        Jaw_Right, Jaw_Left, Jaw_Forward, Jaw_Open, Mouth_Ape_Shape,
        Mouth_Upper_Right, Mouth_Upper_Left, Mouth_Lower_Right, Mouth_Lower_Left,
        Mouth_Upper_Overturn, Mouth_Lower_Overturn, Mouth_Pout,
        Mouth_Smile_Right, Mouth_Smile_Left, Mouth_Sad_Right, Mouth_Sad_Left,
        Cheek_Puff_Right, Cheek_Puff_Left, Cheek_Suck,
        Mouth_Upper_UpRight, Mouth_Upper_UpLeft, Mouth_Lower_DownRight, Mouth_Lower_DownLeft,
        Mouth_Upper_Inside, Mouth_Lower_Inside, Mouth_Lower_Overlay,
        Tongue_LongStep1, Tongue_Left, Tongue_Right, Tongue_Up, Tongue_Down, Tongue_Roll, Tongue_LongStep2,
        Tongue_UpRight_Morph, Tongue_UpLeft_Morph, Tongue_DownRight_Morph, Tongue_DownLeft_Morph
    }

    public enum MyEyeShape
    {
        Eye_Left_Blink, Eye_Left_Wide, Eye_Left_Right, Eye_Left_Left, Eye_Left_Up, Eye_Left_Down,
        Eye_Right_Blink, Eye_Right_Wide, Eye_Right_Right, Eye_Right_Left, Eye_Right_Up, Eye_Right_Down,
        Eye_Frown, Eye_Left_Squeeze, Eye_Right_Squeeze
    }

    /// <summary>Index 0 is unused; shapes 1 to 37 are the tracker's lip shapes.</summary>
    public enum MyLipShape
    {
        None,
        Jaw_Right, Jaw_Left, Jaw_Forward, Jaw_Open, Mouth_Ape_Shape,
        Mouth_Upper_Right, Mouth_Upper_Left, Mouth_Lower_Right, Mouth_Lower_Left,
        Mouth_Upper_Overturn, Mouth_Lower_Overturn, Mouth_Pout,
        Mouth_Smile_Right, Mouth_Smile_Left, Mouth_Sad_Right, Mouth_Sad_Left,
        Cheek_Puff_Right, Cheek_Puff_Left, Cheek_Suck,
        Mouth_Upper_UpRight, Mouth_Upper_UpLeft, Mouth_Lower_DownRight, Mouth_Lower_DownLeft,
        Mouth_Upper_Inside, Mouth_Lower_Inside, Mouth_Lower_Overlay,
        Tongue_LongStep1, Tongue_Left, Tongue_Right, Tongue_Up, Tongue_Down, Tongue_Roll, Tongue_LongStep2,
        Tongue_UpRight_Morph, Tongue_UpLeft_Morph, Tongue_DownRight_Morph, Tongue_DownLeft_Morph
    }

    /// <summary>One per eye texture of the faceball presets, in the order of FaceballProperty.EyeImgs.</summary>
    public enum EyeImgIdx { Open, Closed, Up }

    /// <summary>One per mouth texture of the faceball presets, in the order of FaceballProperty.MouthImgs.</summary>
    public enum MouthImgIdx { Smile, Open, Pout, Puff }
}
