/*
 * Sets one alpha value on an object and on all of its children at once. Change first sorts each
 * object into one of four static lists by the first component it finds, then SetAlpha writes the
 * alpha into each list. The lists are rebuilt on every call, so they only hold the objects from
 * the latest call.
 */
using System.Collections.Generic;
using UnityEngine;
public static class ChangeAlphaImmediately
{
    private static List<tk2dSprite> sprites;
    private static List<tk2dTextMesh> texts;
    private static List<Renderer> renderers;
    private static List<GradientPlane> gradients;

    public static void Change(GameObject element, float alpha)
    {
        MakeObjectsList(element);
        SetAlpha(alpha);
    }

    /// <summary>
    /// Tworzy listy elementów, do których będzie trzeba przypisac wartosć alpha
    /// </summary>
    /// <param name="obj">Element, ktorego wszystkie dzieci trzeba przypisac do list z podzielone na typy</param>
    private static void MakeObjectsList(GameObject obj)
    {
        var elements = GameObjectHelper.GetAllChildren(obj, true);
        // The root itself is added so its own components get the alpha too.
        elements.Add(obj);
        texts = new List<tk2dTextMesh>();
        sprites = new List<tk2dSprite>();
        renderers = new List<Renderer>();
        gradients = new List<GradientPlane>();

        foreach (GameObject element in elements)
        {
            // Each object lands in at most one list, checked as text mesh, then sprite, then
            // gradient, then plain renderer. A text mesh that also has a renderer is handled only
            // as text, and an object with none of these is left alone.
            tk2dTextMesh text = element.GetComponent<tk2dTextMesh>();
            if (text != null)
            {
                texts.Add(text);
            }
            else
            {
                tk2dSprite sprite = element.GetComponent<tk2dSprite>();
                if (sprite != null)
                {
                    sprites.Add(sprite);
                }
                else
                {
                    GradientPlane gradient = element.GetComponent<GradientPlane>();
                    if (gradient != null)
                    {
                        gradients.Add(gradient);
                    }                    
                    else if (element.renderer != null)
                    {
                        renderers.Add(element.renderer);
                    }
                    else
                    {
                        //nieobslugiwane
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ustawia alpha dla elementów z listy
    /// </summary>
    /// <param name="newAlpha">alpha</param>
    private static void SetAlpha(float newAlpha)
    {
        foreach (var sprite in sprites)
        {
            // Color is a struct, so it is copied, changed and assigned back.
            var color = sprite.color;
            color.a = newAlpha;
            sprite.color = color;
        }

        foreach (var text in texts)
        {
            var color = text.color;
            color.a = newAlpha;
            text.color = color;
            // Commit applies the changed color to the text mesh.
            text.Commit();
        }

        for (int i = 0; i < gradients.Count; ++i)
        {
            // The gradient's color array is changed, assigned back, and then applied by
            // UpdateColors.
            var colors = gradients[i].Colors;
            for (int c = 0; c < colors.Length; c++)
            {
                var color = colors[c];
                color.a = newAlpha;
                colors[c] = color;
            }
            gradients[i].Colors = colors;
            gradients[i].UpdateColors();
        }

        for (int i = 0; i < renderers.Count; ++i)
        {
            // Objects with only a renderer get the alpha through their material color.
            Color col = renderers[i].material.color;
            col.a = newAlpha;
            renderers[i].material.color = col;
        }
    }
}
