-- Stand-in for the host's security schema: the permission activities, found by their name.
CREATE TABLE IF NOT EXISTS "Activity"
(
    "ActivityName" text PRIMARY KEY,
    "Description" text
);
