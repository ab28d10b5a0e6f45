/*
 * Chapter record: its ID, map position, stars required and earned, and its ordered stages.
 */
using System.Collections.Generic;

public class CareerChapterData
{
    public int ID;
    public float chapterPosition;
    public int requiredStars;
    public int stars;
    public List<CareerStageData> stages = new List<CareerStageData>();
}
