/*
 * Story pieces that NSH speaks in the room as the Mutant's story ends. Mutant_Narration is heard
 * as the Mutant falls through the floor of SB_L01; Mutant_NSHNarration is NSH's farewell in its box
 * room, sixteen lines long, which Mutant_GoodEndingHook counts down. Each update shows the next line
 * in the HUD's dialog box once the box is free, and the object leaves the room after the last one.
 */
using System.Collections.Generic;

namespace Mutant
{
    public static class Mutant_InitialStart
    {
    }

    public static class StoryMode
    {
        public class Mutant_Narration : UpdatableAndDeletable
        {
            public List<string> events;

            public Mutant_Narration(Room room) : this(room, [
                "Little messenger... can you still hear me?",
                "You have fallen further than any messenger I ever sent.",
                "What grows in your body cannot follow you down there.",
                "Let it go. Your task is over.",
                "Farewell, my little messenger."])
            {
            }

            protected Mutant_Narration(Room room, List<string> lines)
            {
                this.room = room;
                events = lines.ConvertAll(OptionInterface.Translate);
            }

            public override void Update(bool eu)
            {
                base.Update(eu);
                if (events.Count == 0)
                {
                    Destroy();
                    return;
                }
                var dialogBox = room.game.cameras[0].hud.dialogBox;
                if (!dialogBox.ShowingAMessage && dialogBox.messages.Count == 0)
                {
                    dialogBox.NewMessage(events[0], 60);
                    events.RemoveAt(0);
                }
            }
        }

        public class Mutant_NSHNarration : Mutant_Narration
        {
            public Mutant_NSHNarration(Room room) : base(room, [
                "Little messenger, you came back to me one last time.",
                "Do not be afraid. The doors are closed only to keep you warm.",
                "You carried my mistake in your body for so long.",
                "Every tentacle, every scar... I saw all of them.",
                "You have done more than I ever asked of you.",
                "Now it is my turn to do something for you.",
                "This room is cold, and it will get colder.",
                "The cold will make the creature inside you sleep.",
                "It will not hurt. I promise.",
                "Stay close to me, little messenger.",
                "When you sleep, I will keep you here, safe in my box.",
                "No hunger, no rain, no more growing.",
                "One day I may find a way to make you whole again.",
                "Until then, rest.",
                "Thank you, brave little messenger.",
                "Goodnight."])
            {
            }
        }
    }
}
