/*
 * Builds a pile of chip stacks as child objects, laid out in centred rows. SetupStacks must be
 * called first to set the count and create the Stacks list. Update then calls LoadStacks while the
 * pile is active until stackLoaded is set. For each stack, LoadStacks adds a ChipStackController,
 * positions it and starts its coCreateChips coroutine with a chip count based on the row and on
 * where the stack sits in that row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class ChipPileController : MonoBehaviour 
{
    private int NumberOfStacks;
    private bool stackLoaded;
    public List<ChipStackController> Stacks { get; private set; }

    private void Update()
    {
        if (this.isActiveAndEnabled && !stackLoaded)
        {
            LoadStacks();
        }
    }

    public void SetupStacks(int numberOfStacks)
    {
        NumberOfStacks = numberOfStacks;
        Stacks = new List<ChipStackController>();
    }

    private void LoadStacks()
    {
        int rows = 1;
        // With 1–2 stacks the pile has 1 row, with 3–7 it has 2 rows and with 8–12 it has 3. Above
        // 12, the method returns before stackLoaded is set, so nothing is built and Update tries
        // again every frame.
        if(NumberOfStacks > 2 && NumberOfStacks <= 7)
        {
            rows = 2;
        }
        else if(NumberOfStacks > 7 && NumberOfStacks <= 12)
        {
            rows = 3;
        }
        else if(NumberOfStacks > 12)
        {
            return;
        }

        int chipPerStack = 1;
        float y = 0;
        float rowYOffset = 36;
        float startingX = 80;
        float incrementX = 0;
        if (NumberOfStacks == 1)
        {
            chipPerStack = 3;
        }
        else if(NumberOfStacks == 2)
        {
            chipPerStack = 2;
        }
        int stackIndex = 0;

        int[] stacksPerRow = new int[rows];
        int totalStacks = 0;
        for (int j = 0; j < rows; j++)
        {
            // Each row first gets count/rows stacks, and any remainder goes to the second row. For
            // example, 7 stacks give rows of 3 and 4, and 8 stacks give rows of 2, 4 and 2.
            stacksPerRow[j] = NumberOfStacks/rows;
            totalStacks += stacksPerRow[j];
        }

        if(rows > 1 && totalStacks < NumberOfStacks)
        {
            stacksPerRow[1] += (NumberOfStacks - totalStacks);
        }

        for (int k = 0; k < rows; k++)
        {
            // Each row adds 2 to the base count, on top of what earlier rows added. incrementX
            // gives rows the depths 1, 2, 3.
            chipPerStack += 2;
            incrementX++;
            // With 80 units per stack, a row of 4 starts at -160, and the +40 below places the
            // stacks at -120, -40, 40 and 120, centred on the pile.
            startingX = -((stacksPerRow[k] * 80) / 2);

            // Integer division: a row of 4 gives 2 and a row of 3 gives 1. Since i is an integer,
            // diffVal is a whole number. The middle stack gains ceil(1.5*midPoint) chips, its
            // neighbours gain midPoint, and the others lose one.
            float midPoint = stacksPerRow[k] / 2;
            for (int i = 0; i < stacksPerRow[k]; i++)
            {
                // The count is restored after each stack, so these adjustments never carry over to
                // the next stack. For example, with 2 stacks the base is 2+2=4, stack 0 (diff 1)
                // gets 5 chips and stack 1 (diff 0) gets 6.
                int oldChipCount = chipPerStack;

                float diffVal = Math.Abs(midPoint - i);
                if(diffVal < 1.0f)
                {
                    chipPerStack += (int)(Math.Ceiling(1.5f * midPoint));
                }
                else if(diffVal < 1.5)
                {
                    chipPerStack += (int)(Math.Floor(1.0f * midPoint));
                }
                else
                {
                    chipPerStack--;
                }


                int index = stackIndex++;
                var newChipStack = new GameObject("chipstack:" + index);
                var chipStack = newChipStack.AddComponent<ChipStackController>();
                newChipStack.transform.parent = gameObject.transform;
                newChipStack.transform.localPosition = new Vector3(startingX + 40, y, incrementX);
                newChipStack.transform.localScale = Vector3.one;
                CameraUtils.SetLayerRecursively(chipStack.gameObject, gameObject.layer);
                Stacks.Add(chipStack);   
                startingX += 80;

                // StartCoroutine needs an active object, so the pile is switched on before the
                // coroutine starts.
                if (!this.gameObject.activeInHierarchy)
                {
                    Trace.TraceError("ChipStack Game Obejct was not active when attempting to start coCreateChips coroutine. why?");
                    this.gameObject.SetActive(true);                    
                }
                StartCoroutine(chipStack.coCreateChips(chipPerStack));                  
                chipPerStack = oldChipCount;
            }           
            
            y += rowYOffset;            
        }  
        stackLoaded = true;
    }
}
