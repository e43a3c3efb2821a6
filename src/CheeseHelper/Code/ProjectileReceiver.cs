/*
 * Acts as a 16x16 solid block that accepts gnome balls arriving from one direction, then either
 * sets a session flag or fires balls onward. A GnomeBall sets pitch on the receiver and calls
 * OnReceive when its degree text matches rcv_angle. OnReceive plays the matching ding. For a
 * receiver with a blank flag, it also spawns one or two new balls with the pitch raised by one.
 * Dashing into such a relay rotates every angle it holds by 90 degrees, and Render rebuilds the
 * arrow texture from those angles each frame.
 */
using Microsoft.Xna.Framework;
using Monocle;
using FMOD.Studio;
using Celeste.Mod.Entities;
using System.Linq;

namespace Celeste.Mod.CheeseHelper.Code

{
    [Tracked(false)]
    [CustomEntity(new string[]
    {
        "CheeseHelper/ProjectileReceiver"
    })]
    public class ProjectileReceiver : Solid
    {
        // rcv_dir sets the travel direction the block accepts, which is the reverse of the face it
        // names: Up takes balls moving down (90), Left takes balls moving right (0), and so on. An
        // unknown value leaves rcv_angle at 0 and rcv_str null. flag defaults to Brainz when the
        // attribute is missing, so only an explicitly blank flag makes a relay.
        public ProjectileReceiver(EntityData data, Vector2 offset) : base(data.Position + offset, 16f, 16f, false)
        {
            OnDashCollide = OnDashed;
            this.receiveDir = data.Attr("rcv_dir", "Up");
            this.flag = data.Attr("flag", "Brainz");
            this.angle = data.Float("angle", 0f);
            this.angleD = data.Float("angleD", 0f);
            this.useTwoEnds = data.Bool("useTwoEnds", false);
            // Centers the hitbox on the position, matching the centered draw in Render and the
            // balls spawned from the center.
            base.Collider = new Hitbox(16f, 16f, -8f, -8f);

            switch (this.receiveDir)
            {
                case "Up":
                    rcv_angle = 90f;
                    this.rcv_str = "U";
                    break;
                case "Down":
                    rcv_angle = 270f;
                    this.rcv_str = "D";
                    break;
                case "Left":
                    rcv_angle = 0f;
                    this.rcv_str = "L";
                    break;
                case "Right":
                    rcv_angle = 180f;
                    this.rcv_str = "R";
                    break;
            }

            Add(this.chargeSfx = new SoundSource());
            // sht_A and sht_B are still null here, and string.Concat treats null as empty, so this
            // first lookup is mainPath plus the receive letter alone, e.g. receiver/U. Render
            // replaces it each frame.
            texture = GFX.Game[string.Concat(mainPath, this.rcv_str, this.sht_A, this.sht_B)];
        }


        // Any dash into the block rotates it; the dash itself resolves as an ordinary collision
        // with a solid.
        private DashCollisionResults OnDashed(Player player, Vector2 direction)
        {
            this.Attack(-direction);
            return DashCollisionResults.NormalCollision;
        }

        public override void Update()
        {
            base.Update();
        }


        // Expects pitch to have just been set by the arriving ball; values outside 1..4 play no
        // sound.
        public void OnReceive()
        {
            switch (pitch)
            {
                case 1:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding", base.Center);
                    break;
                case 2:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding2", base.Center);
                    break;
                case 3:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding3", base.Center);
                    break;
                case 4:
                    Audio.Play("event:/Zenravio/sounds/rcv_ding4", base.Center);
                    break;
            }

            // Each new ball starts at the center and heads along angle, plus a second along angleD
            // when useTwoEnds is set. Its target is 8 px out along that heading and its text is
            // the degree value, so the next receiver can match it. Pitch + 1 climbs the ding
            // scale: for example, a ball with tune 2 plays rcv_ding2 here and is re-fired with
            // tune 3.
            if (string.IsNullOrWhiteSpace(flag))
            {
                base.Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, base.Center + Calc.Rotate(new Vector2(8f, 0f), Calc.ToRad(angle)), Calc.ToRad(angle), "" + angle, this.pitch + 1, false));
                if (useTwoEnds) base.Scene.Add(Engine.Pooler.Create<GnomeBall>().Init(this, base.Center + Calc.Rotate(new Vector2(8f, 0f), Calc.ToRad(angleD)), Calc.ToRad(angleD), "" + angleD, this.pitch + 1, false));
            }
            else
            {
                (base.Scene as Level).Session.SetFlag(this.flag, true);
            }
        }


        public override void Render()
        {
            //|@ - - - - - - - - - - - @|
            //| LOADING RELEVANT ARROW |
            //|@ - - - - - - - - - - - @|

            if (string.IsNullOrWhiteSpace(flag))
            {
                // The receive letter names the face, the reverse of the travel angle, so 0 means
                // Left.
                if (rcv_angle == 0)
                {
                    rcv_str = "L";
                }
                else if (rcv_angle == 90)
                {
                    rcv_str = "U";
                }
                else if (rcv_angle == 180)
                {
                    rcv_str = "R";
                }
                else if (rcv_angle == 270)
                {
                    rcv_str = "D";
                }

                // Shot letters follow screen directions: 0 right, 90 down, 180 left, 270 up. Any
                // other angle keeps the previous letter.
                if (angle == 0)
                {
                    sht_A = "R";
                }
                else if (angle == 90)
                {
                    sht_A = "D";
                }
                else if (angle == 180)
                {
                    sht_A = "L";
                }
                else if (angle == 270)
                {
                    sht_A = "U";
                }

                if (useTwoEnds)
                {
                    if (angleD == 0)
                    {
                        sht_B = "R";
                    }
                    else if (angleD == 90)
                    {
                        sht_B = "D";
                    }
                    else if (angleD == 180)
                    {
                        sht_B = "L";
                    }
                    else if (angleD == 270)
                    {
                        sht_B = "U";
                    }
                }
                else
                {
                    // N marks the single-ended texture; for example, rcv_dir Up with angle 0 and
                    // one end loads receiver/URN.
                    sht_B = "N";
                }
                texture = GFX.Game[string.Concat(mainPath, this.rcv_str, this.sht_A, this.sht_B)];
            }
            else
            {
                {
                    if (rcv_angle == 0)
                    {
                        rcv_str = "L";
                    }
                    else if (rcv_angle == 90)
                    {
                        rcv_str = "U";
                    }
                    else if (rcv_angle == 180)
                    {
                        rcv_str = "R";
                    }
                    else if (rcv_angle == 270)
                    {
                        rcv_str = "D";
                    }

                    // Flag receivers use separate textures keyed only by the receive face, e.g.
                    // receiver/FLAGU.
                    texture = GFX.Game[mainPath + "FLAG" + this.rcv_str];
                }
            }
            texture.DrawCentered(Position);
            base.Render();
        }


        // Turns a relay by 90 degrees on each hit, whatever the dash direction, wrapping 270 to 0.
        // For example, rcv_angle 90 becomes 180, so the block then accepts balls moving left and
        // draws as R. Flag receivers never rotate.
        public void Attack(Vector2 direction)
        {
            if (string.IsNullOrWhiteSpace(this.flag))
            {
                Audio.Play("event:/game/06_reflection/crushblock_activate", base.Center);
                if (rcv_angle != 270) rcv_angle += 90; else rcv_angle = 0;
                if (angle != 270) angle += 90; else angle = 0;
                // The else belongs to the inner if, so angleD changes only when useTwoEnds is set.
                if (useTwoEnds) if (angleD != 270) angleD += 90; else angleD = 0;
            }
        }

        public override void Removed(Scene scene)
        {
            base.Removed(scene);
        }

        public string receiveDir;

        // Ball travel heading in degrees that triggers this receiver; GnomeBall compares it as
        // text with its angleText.
        public float rcv_angle;

        public float angle;

        public float angleD;

        public bool useTwoEnds;

        public string flag;

        

        private SoundSource chargeSfx;

        private string rcv_str;

        private string sht_A;

        private string sht_B;

        private MTexture texture;

        public float ballAngle;

        public int pitch;

        public const string mainPath = "Zenravio/MountSteep/gnomepuzzle/receiver/";
    }

}
