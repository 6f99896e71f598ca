/*
 * Static helpers that lay out reels and their cells in each reel's local space. GenerateBaraban
 * creates a reel object from a BarabanInfo and calls UIBaraban.Generate. Generate runs
 * CalcProperties, which sets the visible rect and puts the start and finish positions half a cell
 * beyond the visible edges, then calls GenerateSprite for each initial mark, spacing cells one
 * cell apart from finish_position. CheckSpritePosition is the per-frame wrap test used by
 * RotationEvent, and GetVisibleCoeffs measures how far a cell sticks out of the visible rect.
 */
using UnityEngine;
using System.Collections.Generic;
 

public class UIBarabanTools
{
    public static UIBarabanSprite GenerateSprite(UIBaraban baraban, MarkInfo markInfo, int idx)
    {
        // генерация фейка спрайта
        GameObject gameObject = new GameObject("BarabanSprite");
        // Example for Down with a visible height of 510 and 3 cells: the step is 170 and finish is
        // -340, so idx 0 sits at -340 and idx 3 at 170. Up, Left and Right mirror this on their
        // own axis.
        gameObject.transform.parent = baraban.transform;
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;

        // генерация нормального
        UIBarabanSprite sprite = gameObject.AddComponent <UIBarabanSprite>(); 

        sprite.markInfo = markInfo;
        sprite.atlas = markInfo.spriteAtlas;
        sprite.spriteName = markInfo.spriteName; 
        sprite.MakePixelPerfect();

        Vector3 pos = Vector3.zero;

        float step = 0;

        // A None direction leaves the sprite at the reel's origin.
        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:
                step = baraban.visible_size.y/baraban.sprite_count;
                pos.y = baraban.finish_position.y + step * (idx);
                break;

            case ERotateDirection.Up:
                step = baraban.visible_size.y / baraban.sprite_count;
                pos.y = baraban.finish_position.y - step * (idx);
                break;

            case ERotateDirection.Left:
                step = baraban.visible_size.x / baraban.sprite_count;
                pos.x = baraban.finish_position.x + step * (idx);
                break;

            case ERotateDirection.Right:
                step = baraban.visible_size.x / baraban.sprite_count;
                pos.x = baraban.finish_position.x - step * (idx);
                break;
        }

        sprite.transform.localPosition = pos;

        return sprite;
    }



    /*
     *  тут тоже самое расчитывается.
     * 
     */
    public static void CalcProperties(UIBaraban baraban)
    {
        // The visible rect is centred on the reel's origin.
        baraban.visible_rect = new Rect();
        baraban.visible_rect.xMin = -baraban.visible_size.x * 0.5f;
        baraban.visible_rect.yMin = -baraban.visible_size.y * 0.5f;
        baraban.visible_rect.xMax = baraban.visible_size.x * 0.5f;
        baraban.visible_rect.yMax = baraban.visible_size.y * 0.5f;

        float sprite_size = 0;
        float spriteWidth = 0;

        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:

                // Start and finish lie half a cell beyond the visible edges. Example: a height of
                // 510 with 3 cells gives a cell of 170, a start of 340 and a finish of -340, a
                // loop of 680 units.
                sprite_size = baraban.visible_size.y / baraban.sprite_count;
                baraban.start_position.y = baraban.visible_size.y / 2f + sprite_size * 0.5f;
                baraban.finish_position.y = -(baraban.visible_size.y / 2f) - sprite_size * 0.5f;
                break;

            case ERotateDirection.Up:

                sprite_size = baraban.visible_size.y / baraban.sprite_count;
                baraban.start_position.y = -(baraban.visible_size.y / 2f) - sprite_size * 0.5f;
                baraban.finish_position.y = baraban.visible_size.y / 2f + sprite_size * 0.5f;
                break;

            case ERotateDirection.Left:

                spriteWidth = baraban.visible_size.x / baraban.sprite_count;
                baraban.start_position.x = baraban.visible_size.x / 2f + spriteWidth * 0.5f;
                baraban.finish_position.x = -(baraban.visible_size.x / 2f) - spriteWidth * 0.5f;
                break; 

            case ERotateDirection.Right:

                spriteWidth = baraban.visible_size.x / baraban.sprite_count;
                baraban.start_position.x = -(baraban.visible_size.x / 2f) - spriteWidth * 0.5f;
                baraban.finish_position.x = baraban.visible_size.x / 2f + spriteWidth * 0.5f;
                break;
        }
    }

    public static Rect GetVisibleCoeffs(UIBaraban baraban, Transform trans)
    {
        Rect r = new Rect(0, 0, 0, 0);

        // Null arguments give an all-zero rect.
        if(baraban == null || trans == null)
        {
            return r;
        }
        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:
                   
                // Treats localScale as the mark's size and returns how much of the mark sticks out
                // at each end, as a fraction of that size. Example: a mark at -300 with size 170
                // and a rect bottom of -255 gives markMin -385, so yMin = 130 / 170 ≈ 0.76. Only
                // Down is measured; other directions return zeros.
                float markMin = trans.localPosition.y - trans.localScale.y * 0.5f;
                float markMax = trans.localPosition.y + trans.localScale.y * 0.5f;

                if(markMin <= baraban.visible_rect.yMin)
                {
                    r.yMin = (baraban.visible_rect.yMin - markMin)/trans.localScale.y;
                }
                
                
                if(markMax >= baraban.visible_rect.yMax)
                {
                    r.yMax = (markMax - baraban.visible_rect.yMax)/trans.localScale.y;
                }

                

                
                Debug.LogWarning (r.yMin);
                break;
        }

        return r;
    }

    public static UIBaraban GenerateBaraban(BarabanInfo bi, UISlotController parent, List<MarkInfo> initMarks)
    {
        // The width is fixed at 170 and the height is taken from the controller's panel view. Both
        // sizes and sprite_count must be set before Generate, which reads them in CalcProperties.
        GameObject go = new GameObject("Baraban" + bi.id);
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = bi.pos;

        UIBaraban b = go.AddComponent <UIBaraban>();

        b.id = bi.id;
        b.rotateDirection = bi.rotate_direction;
        b.sprite_count = bi.marks_on_screen;
        b.visible_size = new Vector2(170f, UISlotController.instance.GetComponent<UIPanel>().GetViewSize().y);


        b.Generate(initMarks);

        return b;
    } 

     public static bool CheckSpritePosition(UIBarabanSprite sprite, UIBaraban baraban)
    {
        bool isNeedRestore = false;

        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:

                // A sprite past finish is moved to start plus its overshoot, which keeps the
                // spacing. Example: with finish at -340, a sprite at -352 moves to 340 - 12 = 328.
                // Returning true tells RotationEvent to recycle the sprite.
                if (sprite.transform.localPosition.y <= baraban.finish_position.y)
                {
                    sprite.transform.localPosition = baraban.start_position + (sprite.transform.localPosition - baraban.finish_position);
                    isNeedRestore = true;
                }

                break;

            case ERotateDirection.Up:

                if (sprite.transform.localPosition.y >= baraban.finish_position.y)
                {
                    sprite.transform.localPosition = baraban.start_position + (sprite.transform.localPosition - baraban.finish_position);
                    isNeedRestore = true;
                }

                break;

            case ERotateDirection.Left:

                if ((sprite.transform.localPosition.x <= baraban.finish_position.x))
                {
                    sprite.transform.localPosition = baraban.start_position + (sprite.transform.localPosition - baraban.finish_position);
                    isNeedRestore = true;
                }

                break;

            case ERotateDirection.Right:

                if (sprite.transform.localPosition.x>= baraban.finish_position.x)
                {
                    sprite.transform.localPosition = baraban.start_position + (sprite.transform.localPosition - baraban.finish_position);
                    isNeedRestore = true;
                }

                break;
        }

        return isNeedRestore;
    }


   
}
