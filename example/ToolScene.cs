// Builds the tracing tool's scene: the picture to trace over, the outline and list templates, and
// a 3D root for the start set.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class ToolScene
{
    public static void Build(string imagePath)
    {
        GameObject cameraObj = MainScene.Obj("Main Camera");
        Camera camera = cameraObj.AddComponent<Camera>();

        GameObject rootObj = MainScene.Obj("Root3D");
        rootObj.transform.position = new Vector3(0, 0, 990);
        // RotationCenter awakes before its fields are set; the Triangle is a separate root, not
        // under Root3D as in the main scene.
        RotationCenter center = rootObj.AddComponent<RotationCenter>();
        center.mainRoot = rootObj;
        center.mainCamera = cameraObj;
        GameObject triangleObj = MainScene.Obj("Triangle");
        triangle_mesh triangle = triangleObj.AddComponent<triangle_mesh>();
        triangle.mainCamera = cameraObj.transform;
        center.triangleObj = triangle;

        Texture2D texture = Texture2D.FromPng(File.ReadAllBytes(imagePath));
        var sprite = new Sprite(texture);
        sprite.name = Path.GetFileNameWithoutExtension(imagePath);
        Transform canvas = MainScene.Obj("Canvas").transform;
        // Width is fixed at 800 and height keeps the picture's ratio: a 400 by 300 PNG gives 800
        // by 600.
        float width = 800, height = 800f * texture.height / texture.width;
        // The button is the image root: it takes the clicks, wired to UIMgr.OnClick at the end,
        // and the picture is its same-sized child named after the file.
        Button imageButton = MainScene.Btn("Image", canvas, null);
        var imageRoot = (RectTransform)imageButton.transform;
        imageRoot.sizeDelta = new Vector2(width, height);
        imageRoot.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Image picture = MainScene.Obj(sprite.name, imageRoot, width, height).AddComponent<Image>();
        picture.sprite = sprite;

        Transform lines = MainScene.Obj("Lines", imageRoot).transform;
        // The outline and its label are kept hidden as the template UIMgr receives as cloneLine;
        // copies made by Instantiate keep that inactive state.
        LineRenderer outline = MainScene.Obj("Outline", lines).AddComponent<LineRenderer>();
        MainScene.Label("Label", outline.transform);
        outline.gameObject.SetActive(false);

        Transform list = MainScene.Obj("List", canvas).transform;
        GameObject item = MainScene.Obj("Item", list, 300, 60);
        GameObjContainer parts = item.AddComponent<GameObjContainer>();
        // GameObjList holds the label, delete button and colour image in that order, and the item
        // is hidden as a template.
        parts.GameObjList = new List<GameObject>
        {
            MainScene.Label("Label", item.transform).gameObject,
            MainScene.Btn("Delete", item.transform, null).gameObject,
            MainScene.Obj("Color", item.transform).AddComponent<Image>().gameObject,
        };
        item.SetActive(false);

        // UIMgr comes last, so it starts on the first frame with every field set.
        UIMgr ui = MainScene.Obj("UIMgr").AddComponent<UIMgr>();
        ui.UICamera = camera;
        ui.imgRootTransform = imageRoot;
        ui.cloneLine = outline;
        ui.mainRoot = rootObj;
        ui.mainImg = picture;
        ui.cloneItemObj = item;
        ui.triangleObj = triangle;
        imageButton.onClick.AddListener(ui.OnClick);
    }
}
