/*
 * Plays a timeline and turns frame time into four nested beat events that other components
 * subscribe to through the static Instance. Start derives the tick length from bpm and waits for
 * the end of the first frame before starting the timeline and the count; until then Update does
 * nothing. Each tick fires onEighthBeat, every second tick also onQuarterBeat, every fourth
 * onHalfBeat, and every eighth onBeat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;

public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance;
    public PlayableDirector timeline;

    [SerializeField] int bpm;

    float beatTimer = -999f;

    float step = 0;

    public Action onBeat;
    public Action onHalfBeat;
    public Action onQuarterBeat;
    public Action onEighthBeat;

    float subStep;              // time per subdivision (= step / 4)
    int subTickIndex = 0;       // counts subdivisions, reset after 4
    int beatIndex = 0;

    float subTickTimer = 0; // accumulator for sub-beat catchup

    void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        // step is 30/bpm seconds: at 120 bpm step = 0.25 s and subStep = 0.0625 s, so onBeat fires
        // every 0.5 s.
        step = 1f / ((bpm * 2f) / 60f);
        subStep = step / 4f;

        yield return new WaitForEndOfFrame();
        StartTheShow();
    }

    void Update()
    {
        if (beatTimer >= 0)
        {
            beatTimer += Time.deltaTime;
            subTickTimer += Time.deltaTime;

            // After a long frame the loop fires several ticks in a row, and any remainder carries
            // over to the next frame.
            while (subTickTimer >= subStep)
            {
                subTickTimer -= subStep;
                subTickIndex++;

                // Every subdivision is an 1/8 note
                onEighthBeat?.Invoke();

                if (subTickIndex % 2 == 0)
                    onQuarterBeat?.Invoke();

                if (subTickIndex % 4 == 0)
                {
                    beatIndex++;

                    // onBeat fires on every second half-beat, ahead of that tick's onHalfBeat.
                    if (beatIndex % 2 == 0)
                    {
                        onBeat?.Invoke();
                        beatIndex = 0;
                    }

                    onHalfBeat?.Invoke();
                    Debug.Log("Beat");

                    subTickIndex = 0;
                }
            }
        }
    }

    private void StartTheShow()
    {
        timeline.Play();
        beatTimer = 0;
        subTickTimer = 0;
        subTickIndex = 0;
    }
}
