/*
 * Persists through SaveWrapper, per deck name, a frame count and an integer set ID for each frame,
 * keyed by a prefix, the deck name and the frame number. Zero marks an empty frame and is the
 * default for missing keys. Scans go through GetAllFrameSetId, which covers frames 0 up to the
 * stored count. Writing a non-zero ID first clears any listed frame already holding it, which
 * keeps IDs unique within a deck.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DeckDataManager
{
    private const string DECK_MAX_FRAME_NUM_SAVE_KEY = "DECK_MAX_FRAME_NUM_SAVE_KEY";
    private const string FRAME_SET_ID_SAVE_KEY = "FRAME_SET_ID_SAVE_KEY";

    public static int GetDeckMaxFrameNum(string deckName)
    {
        return SaveWrapper.GetInt( GetDeckMaxNumSaveKey( deckName ), 0 );
    }

    public static void SetDeckMaxFrameNum(string deckName, int setNum)
    {
        SaveWrapper.SetInt( GetDeckMaxNumSaveKey( deckName ), setNum );
    }

    public static void AttachDeckMaxFrameNum(string deckName, int addNum = 1)
    {
        SaveWrapper.AttachInt( GetDeckMaxNumSaveKey( deckName ), addNum );
    }

    private static string GetDeckMaxNumSaveKey(string deckName)
    {
        return DECK_MAX_FRAME_NUM_SAVE_KEY + "_" + deckName;
    }

    public static int GetFrameSetId(string deckName, int frameNo)
    {
        return SaveWrapper.GetInt( GetFrameSetIdSaveKey( deckName, frameNo ), 0 );
    }

    public static List<int> GetAllFrameSetId(string deckName)
    {
        List<int> resultList = new List<int>();

        // The count is re-read from storage on each pass; frames at or beyond it are never listed.
        for( int frameId = 0; frameId < GetDeckMaxFrameNum( deckName ); frameId ++ )
        {
            resultList.Add( GetFrameSetId( deckName, frameId ) );
        }

        return resultList;
    }

    public static void SetFrameSetId(string deckName, int frameNo, int setId)
    {
        // Zero marks an empty frame, so it skips the duplicate scan; this also stops ClearFrame,
        // which passes zero, from recursing further.
        if( setId != 0 )
        {
            // 同じIDは指定出来ないように、同じIDが設定されているフレームIDを未セットにする

            List<int> data = GetAllFrameSetId( deckName );

            for(int i=0;i<data.Count;i++)
            {
                if( data[i] == setId )
                {
                    ClearFrame( deckName, i );
                }
            }
        }

        // This write comes after the scan, so if the target frame already held setId it is cleared
        // and then set again.
        SaveWrapper.SetInt( GetFrameSetIdSaveKey( deckName, frameNo ), setId );
    }
    
    public static void ClearFrame(string deckName, int frameNo)
    {
        SetFrameSetId( deckName, frameNo, 0 );
    }

    public static void SwapFrameSetId(string deckName, int frameNo1, int frameNo2)
    {
        int frame1SetId = GetFrameSetId( deckName, frameNo1 );
        int frame2SetId = GetFrameSetId( deckName, frameNo2 );

        // Example: frame 0 holds 5 and frame 1 holds 7; setting frame 0 to 7 clears frame 1, then
        // frame 1 gets 5, leaving no duplicate.
        SetFrameSetId( deckName, frameNo1, frame2SetId );
        SetFrameSetId( deckName, frameNo2, frame1SetId );
    }

    public static int GetFrameIdFromSetId(string deckName, int setId)
    {
        List<int> data = GetAllFrameSetId( deckName );

        // Returns the lowest matching frame; passing zero finds the first empty frame.
        for(int i=0;i<data.Count;i++)
        {
            if( setId == data[i] )
            {
                return i;
            }
        }

        return -1;
    }

    public static bool IsIdAlreadySet(string deckName, int setId)
    {
        List<int> data = GetAllFrameSetId( deckName );

        for(int i=0;i<data.Count;i++)
        {
            if( setId == data[i] )
            {
                return true;
            }
        }

        return false;
    }

    // セットされていないフレームのうち、小さいIDを返す
    //  全てセット済みの場合は-1を返す
    public static int GetMinNotSetFrameId( string deckName )
    {
        List<int> data = GetAllFrameSetId( deckName );

        for( int frameId = 0; frameId < data.Count; frameId++ )
        {
            if( data[frameId] == 0 )
            {
                return frameId;
            }
        }

        return -1;
    }

    private static string GetFrameSetIdSaveKey(string deckName, int frameId)
    {
        // Example: deck A, frame 2 gives FRAME_SET_ID_SAVE_KEY_A_2.
        return FRAME_SET_ID_SAVE_KEY + "_" + deckName + "_" + frameId.ToString();
    }
}
