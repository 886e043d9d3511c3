using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fields are public and the class is Serializable so Unity stores each element, its style and its
/// child list with the scene.
/// </summary>
[Serializable]
public class CustomGUIElement
{
    public string name;
    
    public int ID; // Element ID (unique for all elements on scene)
    public CustomGUIType type; // Element type (button, box, textfield etc.)
    public Rect rect; // Element rectangle coordinates
    public string styleName; // Name of style template applied on this element
    public string text; // Text to be displayed on this element (button, box, textfield)
    public Texture texture; // Texture to be displayed on this element (button, box)
    public Rect textureRect;
    public Material texMaterial; // Hardware material used to display web texture, soundwave etc
    public CustomGUITextureProp proportions; // Element scale proportions
    public int toggleGroup; // Group ID for toggle groups to prevent multiple activation at same time
    public bool toggleState;
    public string OnMessage; // Name of the function to fire when button is pressed
    public Transform animationController; // Animation controller for this element
    public bool isEnabled;
    public bool isActive;
    public bool isLocked; // If true then this element in scene builder can't be moved
    public List<CustomGUIElement> chidren; // Children (external) elements
    public CustomGUIElement parent;
    public bool preserveApect;
    [HideInInspector]
    public Color InspectorColor = Color.white; // Element tints by proportions for inspector
    [HideInInspector]
    public bool foldOpened = true; // Foldout boolean to use this in inspector

    //We need this assigned from method so on load it would be default value, not the one from Insepctor
    public CustomGUIElement() {
        name = String.Empty;
        ID = 0;
        type = CustomGUIType.button;
        rect = new Rect(45, 48, 10, 4);
        styleName = String.Empty;
        text = String.Empty;
        texture = null;
        textureRect = new Rect(0, 0, 50, 50);
        texMaterial = null;
        proportions = CustomGUITextureProp.small;
        toggleGroup = 0;
        toggleState = false;
        OnMessage = String.Empty;
        isEnabled = true;
        isActive = true;
        isLocked = false;
        // The list starts empty, not null, because the copy constructor walks the source's
        // children without a null check.
        chidren = new List<CustomGUIElement>();
        parent = null;
        preserveApect = false;
    }

    //Copy contructior
    public CustomGUIElement (CustomGUIElement sourceToCopy) {
        name = sourceToCopy.name;
        ID = sourceToCopy.ID;
        type = sourceToCopy.type;
        rect = sourceToCopy.rect;
        styleName = sourceToCopy.styleName;
        text = sourceToCopy.text;
        texture = sourceToCopy.texture;
        textureRect = sourceToCopy.textureRect;
        texMaterial = sourceToCopy.texMaterial;
        proportions = sourceToCopy.proportions;
        toggleGroup = sourceToCopy.toggleGroup;
        toggleState = sourceToCopy.toggleState;
        OnMessage = sourceToCopy.OnMessage;
        animationController = sourceToCopy.animationController;
        isEnabled = sourceToCopy.isEnabled;
        isActive = sourceToCopy.isActive;
        isLocked = sourceToCopy.isLocked;
        // The top copy keeps the source's parent; only copies made for children are re-pointed
        // below.
        parent = sourceToCopy.parent;
        preserveApect = sourceToCopy.preserveApect;
        chidren = new List<CustomGUIElement>();
        foreach (CustomGUIElement element in sourceToCopy.chidren) {
            CustomGUIElement newElement = new CustomGUIElement(element);
            chidren.Add(newElement);
            // This runs after the recursive copy, so it overwrites the parent the child copy took
            // from its source and links it to this copy.
            newElement.parent = this;
        }
    }
}
