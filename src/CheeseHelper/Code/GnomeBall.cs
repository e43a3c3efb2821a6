/*
 * Moves a projectile in a straight line from whatever fired it, and decides what happens when it
 * meets solids, receivers or the player. Each of the three Init overloads puts the ball at its
 * source, stores its heading in radians and as a degree string, and sets its pitch. The Boff
 * overload also makes the ball hostile, gives it a four-second life and rolls a random crit.
 * Update first runs a short appear phase. It then moves the ball at a speed chosen from hostility,
 * session flags and the crit roll, and hands friendly balls to any receiver they overlap, which
 * may fire new balls back through Init. Hostile balls raise session flags when they touch the
 * player.
 */
using System;
using Microsoft.Xna.Framework;
using Celeste;
using Monocle;
using Celeste.Mod.Entities;
using FMOD.Studio;

namespace Celeste.Mod.CheeseHelper.Code

{
    [Tracked(false)]
    [CustomEntity(new string[]
    {
        "CheeseHelper/GnomeBall"
    })]
    public class GnomeBall : Entity

    {
        // Sets defaults that the Boff Init overrides: a 0.4 s timer, no crit, friendly, pitch 1.
        // The 4x4 hitbox is centered on Position, and the very low depth draws the ball in front
        // of nearly every other entity.
        public GnomeBall()
        {
            rand = new Random();
            timer = 0.4f;
            angleText = "0";
            timerToDead = 0;
            critRand = 0;
            hostile = false;
            tune = 1;
            Add(this.sprite = GFX.SpriteBank.Create("badeline_projectile"));
            base.Collider = new Hitbox(4f, 4f, -2f, -2f);
            base.Depth = -1000000;
            Add(new PlayerCollider(this.OnPlayer, null, null));
        }

        // angleText must be the same heading in degrees, in the form float ToString gives, because
        // Update compares it as text with a receiver's rcv_angle.
        public GnomeBall Init(Shooter shooter, Vector2 target, float angle, string angleText, int pitch, bool hostile = false)
        {
            InitErase();
            tune = pitch;
            this.shooter = shooter;
            this.anchor = (this.Position = shooter.Center);
            this.angleOffset = angle;
            this.targetPt = target;
            this.dead = (this.hasBeenInCamera = false);
            this.cantKillTimer = GnomeBall.CantKillTime;
            this.appearTimer = GnomeBall.AppearTime;
            this.angleText = angleText;
            InitSpeed();
            return this;
        }

        // Used when a receiver re-emits a ball. It matches the shooter overload except that the
        // source is stored in receiver.
        public GnomeBall Init(ProjectileReceiver receiver, Vector2 target, float angle, string angleText, int pitch, bool hostile = false)
        {
            InitErase();
            tune = pitch;
            this.receiver = receiver;
            this.anchor = (this.Position = receiver.Center);
            this.angleOffset = angle;
            this.targetPt = target;
            this.dead = (this.hasBeenInCamera = false);
            this.cantKillTimer = GnomeBall.CantKillTime;
            this.angleText = angleText;
            this.appearTimer = GnomeBall.AppearTime;
            InitSpeed();
            return this;
        }

        // Hostile shot from a boff. It spawns 16 px right of and 32 px above the boff's center and
        // expires after 4 s through timer. It rolls critRand in 0..99, and values of 92 and up (8
        // in 100) count as crits in Update, OnPlayer and Render.
        public GnomeBall Init(Boff boff, Vector2 target, float angle, string angleText, int pitch, bool hostile = false)
        {
            InitErase();
            this.hostile = true;
            tune = pitch;
            this.boff = boff;
            this.anchor = (this.Position = boff.Center + new Vector2(16f, -32f));
            this.angleOffset = angle;
            this.targetPt = target;
            this.dead = (this.hasBeenInCamera = false);
            this.cantKillTimer = 0.25f;
            this.angleText = angleText;
            this.appearTimer = GnomeBall.AppearTime;
            timer = 4f;
            critRand = rand.Next(100);
            InitSpeed();
            return this;
        }

        private void InitErase()
        {

        }

        // Turns speed into the shot heading and keeps a unit vector perpendicular to it; at a zero
        // heading speed is left as it is.
        private void InitSpeed()
        {
            if (this.angleOffset != 0f)
            {
                this.speed = Calc.Rotate(this.speed, this.angleOffset);
            }

            this.perp = Calc.SafeNormalize(Calc.Perpendicular(this.speed));
        }

        public override void Added(Scene scene)
        {
            base.Added(scene);
            this.level = base.SceneAs<Level>();
        }

        public override void Update()
        {
            Level level = base.Scene as Level;

            // Hard lifetime: every ball is removed after 1200 seconds in the scene, whatever else
            // is happening.
            timerToDead = timerToDead + Engine.DeltaTime;
            if (timerToDead >= 1200)
            {
                Destroy();
            }

            // Only hostile balls expire when timer runs out; friendly ones just hold it at zero.
            if (this.timer > 0)
            {
                this.timer -= Engine.DeltaTime;
            }
            else
            {
                if (hostile)
                {
                    Destroy();
                }
                this.timer = 0;
            }

            // Appear phase: for the first 0.1 s the ball moves at 100 px/s, so about 10 px, and
            // skips collision handling and base.Update.
            if (this.appearTimer > 0f)
            {
                Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                this.appearTimer -= Engine.DeltaTime;
            }
            else
            {
                this.anchor += this.speed * Engine.DeltaTime;

                // Hostile speed. With flag gn1 unset, the ball moves at 100 px/s while the golden
                // berry is held, else at 150. With gn1 set, crits move at 100 and the rest at 250
                // (about 4.2 px per frame at 60 fps). Holding the golden first forces the roll to
                // 99, so with gn1 set the ball is always the slow crit.
                if (this.hostile)
                {
                    if (level.Session.GrabbedGolden == true) critRand = 99;

                    if (level.Session.GetFlag("gn1") != true)
                    {
                        if (level.Session.GrabbedGolden == true)
                        {
                            Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                        }
                        else
                        {
                            Position += Calc.Rotate(new Vector2(150, 0), this.angleOffset) * Engine.DeltaTime;
                        }
                    }
                    else
                    {
                        if (critRand >= 92) 
                        {
                            if (level.Session.GrabbedGolden == true)
                            {
                                Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                            }
                            else
                            {
                                Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                            }
                        }
                        else
                        {
                            Position += Calc.Rotate(new Vector2(250, 0), this.angleOffset) * Engine.DeltaTime;
                        }
                    }
                }
                else
                {
                    Position += Calc.Rotate(new Vector2(GnomeBall.MoveSpeed, 0), this.angleOffset) * Engine.DeltaTime;
                }

                if (!this.dead)
                {
                        // Friendly balls stop at solids; hostile ones pass through terrain. The
                        // dead test sits above this, so a ball that hits a solid this frame still
                        // reaches the receiver check. That matters because ProjectileReceiver is
                        // itself a Solid.
                        if (base.CollideCheck<Solid>() && !this.hostile)
                        {
                            Destroy();
                        }

                    if (!this.hostile)
                    {
                        ProjectileReceiver rcv = base.CollideFirst<ProjectileReceiver>();
                        if (rcv?.Active ?? false)
                        {
                            // The ball's tune goes to the receiver before it fires. A tune of 5 or
                            // more wraps to a random 1..4, because Next(4)+1 gives 1 to 4, the
                            // pitches OnReceive has sounds for.
                            rcv.pitch = this.tune;
                            if (rcv.pitch >= 5)
                            {
                                Random rnd = new Random();
                                rcv.pitch = rnd.Next(4) + 1;
                            }
                            // A receiver triggers only when the ball's travel heading in degrees
                            // equals its rcv_angle. For example, a ball shot at 90 (moving down)
                            // carries the text "90" and matches a receiver set to Up.
                            if (this.angleText == rcv.rcv_angle.ToString())
                            {
                                rcv.OnReceive();
                            }
                        }
                    }
                }
                base.Update();
            }
        }

        // Only hostile balls react to the player, and only while flag ouchie is unset, so one hit
        // is recorded until that flag is cleared. The hit sets ouchie and setRegen, also sets crit
        // on a crit roll, and removes the ball. Friendly balls pass through the player.
        private void OnPlayer(Player player)
        {
            Level level = base.Scene as Level;
            if (!this.dead)
            {
                if (level.Session.GrabbedGolden == true) critRand = 99;

                if (this.hostile && !level.Session.GetFlag("ouchie"))
                {
                    level.Session.SetFlag("ouchie", true);
                    level.Session.SetFlag("setRegen", true);
                    if (critRand >= 92)
                    {
                        level.Session.SetFlag("crit", true);
                    }
                    Destroy();
                }
            }
        }

        // Draws a one-pixel black outline by rendering the sprite at the four neighbouring
        // offsets. It then restores the sprite's position and lets base.Render draw it in the body
        // color: blue by default, white for hostile balls not from a shooter, black for their
        // crits.
        public override void Render()
        {
            Color color = Color.Blue;
            if (this.hostile && this.shooter == null)
            {
                color = Color.White;
                if (critRand >= 92) color = Color.Black;
            }
            Vector2 position = this.sprite.Position;
            this.sprite.Color = Color.Black;
            this.sprite.Position = position + new Vector2(-1f, 0f);
            sprite.Render();
            this.sprite.Position = position + new Vector2(1f, 0f);
            sprite.Render();
            this.sprite.Position = position + new Vector2(0f, -1f);
            sprite.Render();
            this.sprite.Position = position + new Vector2(0f, 1f);
            sprite.Render();
            this.sprite.Color = color;
            this.sprite.Position = position;
            base.Render();
        }


        // Sets dead so the collision block in Update and OnPlayer stop acting on the ball, then
        // removes it from the scene.
        public void Destroy()
        {
            this.dead = true;
            base.RemoveSelf();
        }

        private const float MoveSpeed = 100f;


        private const float CantKillTime = 0.15f;

        private const float AppearTime = 0.1f;

        // Degree headings in screen space, where y grows downward, so 90 points down and 270
        // points up.
        private const float UP = 270f;

        private const float DOWN = 90f;

        private const float LEFT = 180f;

        private const float RIGHT = 0f;

        private Random rand;

        private float timerToDead;

        private Shooter shooter;

        private ProjectileReceiver receiver;

        private Boff boff;
        private Level level;

        private Vector2 speed;

        private Vector2 anchor;

        private Vector2 perp;

        private Vector2 targetPt;

        // Heading in radians as passed to Init; every frame Update rotates the base velocity by
        // it.
        public float angleOffset;

        private bool dead;

        private float cantKillTimer;

        private float appearTimer;

        private bool hasBeenInCamera;

        private float timer;

        private string angleText;

        private int critRand;

        public bool hostile;

        // Pitch 1..4 selects the receiver's ding sound; receivers re-emit with tune + 1.
        public int tune;

        private Sprite sprite;

        public enum ShotPatterns


        {
            Single,
            Double,
            Triple
        }
    }
}
