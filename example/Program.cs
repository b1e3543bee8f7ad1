// The start: plays the title scene as a player would, through the game's own classes, and prints what happened.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "town-game-example");
        // Removes the folder left by an earlier run, so the game starts with no save file.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);

        TitleScene title = Scenes.Start(dataPath);
        Scenes.Run(0.1f);
        Console.WriteLine("Title: player spawned at " + title.player.transform.position + ", input locked: " + InputManager.instance.GetIsRock());

        Console.WriteLine("> press start");
        title.GoStageSelect();
        // Single throws unless exactly one OKDialog is open, so a missing or extra dialog stops
        // the run here.
        OKDialog dialog = DialogCanvas.instance.canvas.GetComponentsInChildren<OKDialog>().Single();
        Console.WriteLine("Dialog: " + dialog.mainText.text + " [" + dialog.positiveButtonText.text + "]");

        Console.WriteLine("> press OK");
        dialog.OnClickPositive();
        Scenes.Run(1.5f);
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + " (" + MasterData.instance.worldMaster[PlayerData.Instance.playerWorldNum].worldName + ")");
        // ReadAllText throws if no savedata.json has been written to the data folder by now.
        Console.WriteLine("Save file: " + File.ReadAllText(Path.Combine(dataPath, "savedata.json")));

        Console.WriteLine("> press Esc");
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.3f);
        Console.WriteLine("Menu open: " + (GameScene.instance.player.canvas.GetComponentsInChildren<Menu>().Length == 1) + ", input locked: " + InputManager.instance.GetIsRock());
        Input.PressKey(KeyCode.Escape);
        Scenes.Run(0.1f);
        Console.WriteLine("Menu open: " + (GameScene.instance.player.canvas.GetComponentsInChildren<Menu>().Length == 1) + ", input locked: " + InputManager.instance.GetIsRock());

        Console.WriteLine("> aoi talks");
        // Single requires exactly one character in the loaded scene.
        CharacterBase aoi = GameScene.instance.characters.Single();
        aoi.talk(1000001, 3f);
        TextWindow bubble = GameScene.instance.player.canvas.GetComponentsInChildren<TextWindow>().Single();
        Console.WriteLine("Bubble: " + bubble.characterName.text + ": " + bubble.textMessage.text);
        Console.WriteLine("Done.");
    }
}
