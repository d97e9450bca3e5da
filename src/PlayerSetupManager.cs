/*
 * Replaces the scene's placeholder player with the model of the character chosen in
 * CharacterSelect. It does so on Start and again on each level load. Public fields of
 * PlayerController, BoxCollider and Rigidbody are copied by reflection onto a new instance,
 * references are repointed, and the placeholder is destroyed. On a first-ever run it also saves a
 * marker key, sends the starting currency through "UpdateCurrency" and saves all stats.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using System.Reflection;
using UnityEngine;

public class PlayerSetupManager : MonoBehaviour
{
    public static PlayerSetupManager _;

    /// <summary>
    /// Only the key's existence is checked; the saved false value is not read here.
    /// </summary>
    private static string FirstTimePlayingKey = "FirstTimePlayingKey";

    private GameObject characterSceneObject;
    private CharacterItem currentCharacter;

    /// <summary>
    /// Amount sent with the "UpdateCurrency" event on first run only.
    /// </summary>
    public int newCharacterStartCurrency = 75;

    private void Start()
    {
        _ = this;
        characterSceneObject = PlayerController._.gameObject;

        // Without a selection the placeholder object stays as the player.
        if (CharacterSelect._ != null)
        {
            if (CharacterSelect._.SelectedCharacter != null)
                SetupCharacter();
        }

        if (!ES2.Exists(FirstTimePlayingKey))
        {
            FirstPlayerSetup();
        }
    }

    private void FirstPlayerSetup()
    {
        ES2.Save(false, FirstTimePlayingKey);
        SingletonClass<GameEventManager>.Instance.Notify("UpdateCurrency", new GameEventArgs(newCharacterStartCurrency));
        Singleton<StatManager>.Instance.SaveAllStats();
    }

    /// <summary>
    /// Leaves currentCharacter unchanged when nothing is selected, so a later SetupCharacter reuses
    /// the previous choice.
    /// </summary>
    private void GetCharacterItem()
    {
        if (CharacterSelect._ != null)
        {
            if (CharacterSelect._.SelectedCharacter != null)
                currentCharacter = CharacterSelect._.SelectedCharacter;
        }
    }

    private void OnLevelWasLoaded()
    {
        // The previous scene's object is gone, so the player reference is fetched again before
        // swapping.
        characterSceneObject = PlayerController._.gameObject;
        SetupCharacter();
    }

    public void SetupCharacter()
    {
        GetCharacterItem();
        if (currentCharacter != null)
        {
            GameObject newCharacter = Instantiate(currentCharacter.Model);

            newCharacter.transform.position = characterSceneObject.transform.position;
            newCharacter.transform.rotation = characterSceneObject.transform.rotation;

            // Only public fields are copied, and collider size, center, trigger flag and rigidbody
            // flags are properties, so they are set by hand below.
            CopyComponent<PlayerController>(characterSceneObject.GetComponent<PlayerController>(), newCharacter);
            CopyComponent<BoxCollider>(characterSceneObject.GetComponent<BoxCollider>(), newCharacter);
            CopyComponent<Rigidbody>(characterSceneObject.GetComponent<Rigidbody>(), newCharacter);

            //Change new component from inspector values
            PlayerController oldPlayerController = characterSceneObject.GetComponent<PlayerController>();
            PlayerController newPlayerController = newCharacter.GetComponent<PlayerController>();

            newPlayerController.GetComponent<BoxCollider>().size = oldPlayerController.GetComponent<BoxCollider>().size;
            newPlayerController.GetComponent<BoxCollider>().center = oldPlayerController.GetComponent<BoxCollider>().center;
            newPlayerController.GetComponent<BoxCollider>().isTrigger = oldPlayerController.GetComponent<BoxCollider>().isTrigger;

            newPlayerController.GetComponent<Rigidbody>().isKinematic = oldPlayerController.GetComponent<Rigidbody>().isKinematic;
            newPlayerController.GetComponent<Rigidbody>().useGravity = oldPlayerController.GetComponent<Rigidbody>().useGravity;
            newPlayerController.jumpOnFireParticles = oldPlayerController.jumpOnFireParticles;
            // The renderer, player and animator are repointed at the new object's own parts, since
            // copied values still point at the old object.
            newPlayerController.meshRenderer = newPlayerController.GetComponentInChildren<SkinnedMeshRenderer>();

            // Reparenting keeps the particles alive when the old object is destroyed below.
            oldPlayerController.jumpOnFireParticles.gameObject.transform.parent = newCharacter.transform;
            newPlayerController.player = newCharacter.transform;
            newPlayerController.animator = newCharacter.GetComponent<Animator>();


            Destroy(characterSceneObject);

            // Later calls treat the new character as the object to replace.
            characterSceneObject = newCharacter;
        }
    }
    private void Update()
    {

    }

    /// <summary>
    /// Adds a component of the original's runtime type and copies each public field with reflection
    /// (GetFields with no flags). Referenced objects are shared, not cloned. Returns the copy cast
    /// to T; callers here ignore it.
    /// </summary>
    private static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        // Copied fields can be restricted with BindingFlags
        FieldInfo[] fields = type.GetFields();
        foreach (FieldInfo field in fields)
            field.SetValue(copy, field.GetValue(original));
        return copy as T;
    }

}
